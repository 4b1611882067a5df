/*
 * Evaluates a check on one named column of the first result row. It reads the column's value and
 * also parses both it and the expected text StrB as an integer and as a double. It then applies
 * CheckOperator and writes the positive or negative outcome, plus a message on failure, into the
 * TestCaseResult. Some operators compare text and some compare numbers, so which parse matters
 * depends on the operator.
 */
using System;
using System.Xml;
using Syteto.SQLTester.Utility;

namespace Syteto.SQLTester.DataModel.CheckTypes
{
    internal class Check_ColumnValue : TestResultCheck
    {
        #region Constructors...
        
        public Check_ColumnValue()
            : base(CheckConditionType.ColumnValue)
        {}

        public Check_ColumnValue(TestResultCheck copyFrom)
            : base(copyFrom)
        {}

        /// <summary>
        /// After the base loads from XML, CheckType is set again so the instance always reports the
        /// ColumnValue kind, whatever the base constructor left there.
        /// </summary>
        public Check_ColumnValue(XmlNode xml)
            : base(xml)
        {
            CheckType = CheckConditionType.ColumnValue;
        }
        
        #endregion // Constructors...
        #region Properties...
        
        /// <summary>
        /// Returning false marks this question as the long form, since it embeds the column name,
        /// the operator and the expected value.
        /// </summary>
        public override bool IsShortQuestion { get { return false; } }
        public override string QuestionText
        {
            // For example, StrA "Total", operator Greater and StrB "5" read "Column [Total]
            // Greater 5?"; the enum member name is used as is.
            get { return "Column [" + StrA + "] " + CheckOperator.ToString() + " " + StrB + "?"; }
        }
        
        #endregion // Properties...
        #region Public functions...
        
        /// <summary>
        /// Only result.finalOutcome and, on failure, result.evaluationMessage are written. An
        /// operator not handled by the switch leaves the result untouched.
        /// </summary>
        public override void Evaluate(TestCaseResult result)
        {
            object value = null;
            // Only the first row is inspected. With no rows, no rowsData or an empty StrA, value
            // stays null, which the Null operator treats as a match.
            if (result.rowsData != null && result.rowsData.Count > 0 && !String.IsNullOrEmpty(StrA))
            {
                // The column name is trimmed and lower-cased before lookup, so it matches only if
                // the row dictionary's keys are stored in lower case.
                var colName = StrA.Trim().ToLowerInvariant();
                var d = result.rowsData[0];
                if (d.ContainsKey(colName))
                    value = d[colName];
            }


            // valueStr is null exactly when no value was found or the stored value was null.
            // Otherwise it is the trimmed text of the value.
            string valueStr = (value != null) ? value.ToString().Trim() : null;
            int valueInt = 0;
            double valueFloat = 0;
            if (!string.IsNullOrEmpty(valueStr))
            {
                // A failed TryParse leaves its output at 0, so a missing or non-numeric value
                // counts as 0 in every numeric comparison below.
                int.TryParse(valueStr, out valueInt);
                double.TryParse(valueStr, out valueFloat);
                // Text such as "3.7" fails the integer parse, so its integer form is taken by
                // truncating the double: 3.7 gives 3 and -2.5 gives -2.
                if (valueFloat != 0 && valueInt == 0)
                    valueInt = (int)(long)System.Math.Truncate(valueFloat);
            }

            // The expected text is parsed the same way as the column value, so both sides have
            // matching text, integer and double forms.
            string compareAgainstStr = StrB != null ? StrB.Trim() : null;
            int compareAgainstInt = 0;
            double compareAgainstFloat = 0;
            if (!string.IsNullOrEmpty(compareAgainstStr))
            {
                int.TryParse(compareAgainstStr, out compareAgainstInt);
                double.TryParse(compareAgainstStr, out compareAgainstFloat);
                if (compareAgainstFloat != 0 && compareAgainstInt == 0)
                    compareAgainstInt = (int)(long)System.Math.Truncate(compareAgainstFloat);
            }

            switch (CheckOperator)
            {
                // Null passes only when no value was found. An empty or whitespace value gives ""
                // rather than null, so it does not count as null.
                case CheckValueOperator.Null:
                    if (valueStr == null)
                    {
                        result.finalOutcome = PositiveOutcomeResult;
                    }
                    else
                    {
                        result.finalOutcome = NegativeOutcomeResult;
                        result.evaluationMessage = string.Format("Value returned for \"{0}\" was expected to be NULL. Instead it was \"{1}\".",
                            StrA,
                            valueStr);
                    }
                    break;
                case CheckValueOperator.NotNull:
                    if (valueStr != null)
                    {
                        result.finalOutcome = PositiveOutcomeResult;
                    }
                    else
                    {
                        result.finalOutcome = NegativeOutcomeResult;
                        result.evaluationMessage = string.Format("Value returned for \"{0}\" was expected to be not NULL. Instead it was NULL.",
                            StrA);
                    }
                    break;
                case CheckValueOperator.Equal:
                    {
                        // When the expected value has a nonzero integer form, the comparison is
                        // numeric. For example, value "42" against StrB "42.0" gives 42 == 42,
                        // which passes. Otherwise the texts are compared ignoring case.
                        bool equals = (compareAgainstInt != 0) ? (valueInt == compareAgainstInt) : string.Equals(valueStr, compareAgainstStr, StringComparison.InvariantCultureIgnoreCase);
                        if (equals)
                        {
                            result.finalOutcome = PositiveOutcomeResult;
                        }
                        else
                        {
                            result.finalOutcome = NegativeOutcomeResult;
                            result.evaluationMessage = string.Format("Value returned for \"{0}\" was expected to be \"{1}\". Instead it was \"{2}\".",
                                StrA,
                                compareAgainstStr,
                                valueStr);
                        }
                    }
                    break;
                case CheckValueOperator.NotEqual:
                    // NotEqual always compares text ignoring case, even for numbers, so "42" and
                    // "42.0" count as not equal.
                    if (!string.Equals(valueStr, compareAgainstStr, StringComparison.InvariantCultureIgnoreCase))
                    {
                        result.finalOutcome = PositiveOutcomeResult;
                    }
                    else
                    {
                        result.finalOutcome = NegativeOutcomeResult;
                        result.evaluationMessage = string.Format("Value returned for \"{0}\" was expected to be NOT \"{1}\". Instead it was \"{2}\".",
                            StrA,
                            compareAgainstStr,
                            valueStr);
                    }
                    break;
                case CheckValueOperator.Contains:
                    // Contains is a case-sensitive substring test and fails whenever either side
                    // is null.
                    if (valueStr != null && compareAgainstStr != null && valueStr.Contains(compareAgainstStr))
                    {
                        result.finalOutcome = PositiveOutcomeResult;
                    }
                    else
                    {
                        result.finalOutcome = NegativeOutcomeResult;
                        result.evaluationMessage = string.Format("Value returned for \"{0}\" was expected to contain \"{1}\". Instead it was \"{2}\".",
                            StrA,
                            compareAgainstStr,
                            valueStr);
                    }
                    break;
                case CheckValueOperator.Less:
                    // Less and Greater compare the double forms. LessOrEqual and GreaterOrEqual
                    // compare the truncated integer forms.
                    if (valueFloat < compareAgainstFloat)
                    {
                        result.finalOutcome = PositiveOutcomeResult;
                    }
                    else
                    {
                        result.finalOutcome = NegativeOutcomeResult;
                        result.evaluationMessage = string.Format("Value returned for {0} was expected to be less than {1}. Instead it was {2}.",
                            StrA, compareAgainstStr, valueStr);
                    }
                    break;
                case CheckValueOperator.LessOrEqual:
                    // Because integer forms are used, value "3.7" against StrB "3" passes here (3
                    // <= 3) even though 3.7 is larger.
                    if (valueInt <= compareAgainstInt)
                    {
                        result.finalOutcome = PositiveOutcomeResult;
                    }
                    else
                    {
                        result.finalOutcome = NegativeOutcomeResult;
                        result.evaluationMessage = string.Format("Value returned for {0} was expected to be not more than {1}. Instead it was {2}.",
                            StrA, 
                            compareAgainstStr, 
                            valueStr);
                    }
                    break;
                case CheckValueOperator.Greater:
                    if (valueFloat > compareAgainstFloat)
                    {
                        result.finalOutcome = PositiveOutcomeResult;
                    }
                    else
                    {
                        result.finalOutcome = NegativeOutcomeResult;
                        result.evaluationMessage = string.Format("Value returned for {0} was expected to be greater than {1}. Instead it was {2}.",
                            StrA, compareAgainstStr, valueStr);
                    }
                    break;
                case CheckValueOperator.GreaterOrEqual:
                    // For example, value "3.7" against StrB "4" gives 3 >= 4, which fails, while
                    // Greater on the same inputs compares 3.7 > 4.
                    if (valueInt >= compareAgainstInt)
                    {
                        result.finalOutcome = PositiveOutcomeResult;
                    }
                    else
                    {
                        result.finalOutcome = NegativeOutcomeResult;
                        result.evaluationMessage = string.Format("Value returned for {0} was expected to be not less than {1}. Instead it was {2}.",
                            StrA,
                            compareAgainstStr,
                            valueStr);
                    }
                    break;
            }
        }
        
        #endregion // Public functions...
    }
}
