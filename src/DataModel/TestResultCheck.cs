/*
 * Base of every result check. It holds the shared settings (an operator, one integer, two strings
 * and the outcomes for yes and no) and moves them to and from a plan's XML. LoadFromXml reads the
 * Type element and hands the node to the matching subclass, which parses the rest through the
 * XmlNode constructor here. SaveToXmlFile writes the same element names back. CopyFrom switches on
 * CheckType to pick a subclass copy constructor, which copies every setting field by field.
 * Subclasses supply QuestionText and Evaluate.
 */
using System;
using System.Globalization;
using System.Xml;
using Syteto.SQLTester.DataModel.CheckTypes;
using Syteto.SQLTester.Utility;

namespace Syteto.SQLTester.DataModel
{
    /// <summary>
    /// One check in a test case's chain. Evaluate sets the result's finalOutcome to the positive or
    /// the negative outcome.
    /// </summary>
    public abstract class TestResultCheck
    {
        #region Constructors...

        protected TestResultCheck(CheckConditionType checkType)
        {
            CheckType = checkType;
        }

        /// <summary>
        /// Strings are immutable, so a copy made here can be edited without touching the source
        /// check.
        /// </summary>
        protected TestResultCheck(TestResultCheck copyFrom)
        {
            CheckType = copyFrom.CheckType;
            CheckOperator = copyFrom.CheckOperator;
            IntA = copyFrom.IntA;
            StrA = copyFrom.StrA;
            StrB = copyFrom.StrB;
            PositiveOutcomeResult = copyFrom.PositiveOutcomeResult;
            NegativeOutcomeResult = copyFrom.NegativeOutcomeResult;
        }

        /// <summary>
        /// Each check type sets its own CheckType after this, so the stored type is not read here.
        /// </summary>
        protected TestResultCheck(XmlNode xml)
        {
            CheckValueOperator op;
            // Parsing ignores case. A missing or unknown name leaves CheckOperator at the enum's
            // default.
            if (Enum.TryParse(xml.GetString("Operator"), true, out op))
                CheckOperator = op;
            int intA;
            // Invariant culture matches how SaveToXmlFile writes IntA. A missing or non-numeric
            // value leaves IntA at 0.
            if (int.TryParse(xml.GetString("IntA"), NumberStyles.Integer, CultureInfo.InvariantCulture, out intA))
                IntA = intA;
            // GetString gives null for a missing element. The round-trip test shows that a null
            // saved here reads back as an empty string.
            StrA = xml.GetString("StrA");
            StrB = xml.GetString("StrB");
            PositiveOutcomeResult = CheckOutcomeUtility.GetByName(xml.GetString("PositiveOutcome"));
            NegativeOutcomeResult = CheckOutcomeUtility.GetByName(xml.GetString("NegativeOutcome"));
        }

        #endregion // Constructors...
        #region Properties...

        public CheckConditionType CheckType { get; protected set; }

        public CheckValueOperator CheckOperator { get; set; }

        public int IntA { get; set; }

        public string StrA { get; set; }

        public string StrB { get; set; }

        public CheckOutcome PositiveOutcomeResult { get; set; }

        public CheckOutcome NegativeOutcomeResult { get; set; }

        public virtual bool IsShortQuestion { get { return true; } }

        public abstract string QuestionText { get; }

        public string PositiveOutcomeLabelText { get { return "If yes:"; } }

        public string NegativeOutcomeLabelText { get { return "If no:"; } }

        #endregion // Properties...
        #region Public functions...

        /// <summary>
        /// Implementations set result.finalOutcome. TestCaseItem_.Evaluate reads it right after
        /// each call to decide whether the chain goes on.
        /// </summary>
        public abstract void Evaluate(TestCaseResult result);

        /// <summary>
        /// Builds the check type named by the stored type. An unknown type throws.
        /// </summary>
        public static TestResultCheck LoadFromXml(XmlNode xml)
        {
            var type = xml.GetString("Type");
            switch (CheckConditionTypeUtility.GetByName(type))
            {
                case CheckConditionType.Crash: return new Check_Error(xml);
                case CheckConditionType.ReturnedResults: return new Check_ReturnedResults(xml);
                case CheckConditionType.NumberOfRows: return new Check_NumberOfRows(xml);
                case CheckConditionType.ColumnValue: return new Check_ColumnValue(xml);
            }
            // The message quotes the raw Type text, so a damaged plan names the bad value. The
            // damaged-plan test relies on this.
            throw new Exception(String.Format("Unknown result check type \"{0}\".", type));
        }

        public static TestResultCheck CopyFrom(TestResultCheck check)
        {
            // Switching on CheckType, not the runtime class, means the copy's class follows the
            // stored type.
            switch (check.CheckType)
            {
                case CheckConditionType.Crash: return new Check_Error(check);
                case CheckConditionType.ReturnedResults: return new Check_ReturnedResults(check);
                case CheckConditionType.NumberOfRows: return new Check_NumberOfRows(check);
                case CheckConditionType.ColumnValue: return new Check_ColumnValue(check);
            }
            throw new Exception(String.Format("Unknown result check type \"{0}\".", check.CheckType));
        }

        public void SaveToXmlFile(XmlWriter writer, String elementName)
        {
            writer.WriteStartElement(elementName);
            writer.SaveStringValue("Type", CheckConditionTypeUtility.GetName(CheckType));
            writer.SaveStringValue("Operator", CheckOperator.ToString());
            // Invariant culture keeps the number free of locale separators, so any culture can
            // read it back.
            writer.SaveStringValue("IntA", IntA.ToString(CultureInfo.InvariantCulture));
            writer.SaveStringValue("StrA", StrA);
            writer.SaveStringValue("StrB", StrB);
            writer.SaveStringValue("PositiveOutcome", CheckOutcomeUtility.GetName(PositiveOutcomeResult));
            writer.SaveStringValue("NegativeOutcome", CheckOutcomeUtility.GetName(NegativeOutcomeResult));
            writer.WriteEndElement();
        }

        #endregion // Public functions...
    }
}
