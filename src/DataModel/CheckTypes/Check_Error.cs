/*
 * Decides a check from one thing only: whether running the case's SQL left a database error in the
 * result. A new check and one loaded from XML both get CheckType Crash. The copy constructor takes
 * its type from the source check. Evaluate reads errorMessage and writes finalOutcome, and on
 * failure also writes evaluationMessage.
 */
using System.Xml;

namespace Syteto.SQLTester.DataModel.CheckTypes
{
    /// <summary>
    /// Passes when the case's SQL ran without an error.
    /// </summary>
    internal class Check_Error : TestResultCheck
    {
        #region Constructors...

        public Check_Error()
            : base(CheckConditionType.Crash)
        {}

        public Check_Error(TestResultCheck copyFrom)
            : base(copyFrom)
        {}

        public Check_Error(XmlNode xml)
            : base(xml)
        {
            // The base XML constructor never sets CheckType, so without this line a loaded check
            // would keep the enum's default type.
            CheckType = CheckConditionType.Crash;
        }

        #endregion // Constructors...
        #region Properties...

        public override string QuestionText
        {
            get { return "Runs without error?"; }
        }

        #endregion // Properties...
        #region Public functions...

        public override void Evaluate(TestCaseResult result)
        {
            if (result.errorMessage == null)
            {
                result.finalOutcome = PositiveOutcomeResult;
            }
            else
            {
                // Passing the database's own text on lets the run show why the case failed.
                result.evaluationMessage = result.errorMessage;
                result.finalOutcome = NegativeOutcomeResult;
            }
        }

        #endregion // Public functions...
    }
}
