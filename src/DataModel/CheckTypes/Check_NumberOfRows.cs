/*
 * Checks a query's returned row count against the integer IntA using the configured CheckOperator.
 * Evaluate reads result.dataRowsCount and writes result.finalOutcome, plus
 * result.evaluationMessage when the check fails. The base class supplies the operator, IntA and
 * the positive and negative outcome values. QuestionText renders the same condition as readable
 * text.
 */
namespace Syteto.SQLTester.DataModel.CheckTypes
{
    using System;
    using System.Xml;

    class Check_NumberOfRows : TestResultCheck
    {
        public Check_NumberOfRows()
            : base(CheckConditionType.NumberOfRows)
        {
        }

        public Check_NumberOfRows(TestResultCheck copyFrom)
            : base(copyFrom)
        {
        }

        /// <summary>
        /// The XML constructor reassigns CheckType after the base constructor runs, so this object
        /// reports NumberOfRows whatever the base set from the node.
        /// </summary>
        public Check_NumberOfRows(XmlNode xml)
            :base(xml)
        {
            CheckType = CheckConditionType.NumberOfRows;
        }

        //Checking for the 'IntA' - ignoring other params:
        public override bool IsShortQuestion { get { return false; } }
        /// <summary>
        /// Example: operator Greater with IntA 5 gives "Returns Greater 5 rows of data?"; the
        /// operator appears under its enum name, not as a symbol.
        /// </summary>
        public override string QuestionText
        {
            get
            {
                return String.Format(
                      "Returns {0} {1} rows of data?"
                    , CheckOperator.ToString()
                    , IntA);
            }
        }
        /// <summary>
        /// Each supported operator sets finalOutcome to PositiveOutcomeResult on success, or sets
        /// evaluationMessage and then NegativeOutcomeResult on failure. The result object is
        /// changed in place and nothing is returned, so callers read the outcome from result
        /// afterwards.
        /// </summary>
        public override void Evaluate(TestCaseResult result)
        {
            switch (CheckOperator)
            {
                case CheckValueOperator.Equal:
                    // dataRowsCount is compared as a nullable value, and a lifted comparison with
                    // null yields false. A missing count therefore fails every operator except
                    // NotEqual, and the failure message shows an empty count.
                    if (result.dataRowsCount == IntA && result.dataRowsCount != null)
                    {
                        result.finalOutcome = this.PositiveOutcomeResult;
                    }
                    else
                    {
                        result.evaluationMessage = String.Format(
                              "Query expected to return {0} data rows, instead it returned {1}."
                            , IntA, result.dataRowsCount);
                        result.finalOutcome = this.NegativeOutcomeResult;
                    }
                    break;
                case CheckValueOperator.NotEqual:
                    // Here a null count is treated as "not equal", so a query that produced no row
                    // count passes this branch.
                    if (result.dataRowsCount != IntA || result.dataRowsCount == null)
                    {
                        result.finalOutcome = this.PositiveOutcomeResult;
                    }
                    else
                    {
                        result.evaluationMessage = String.Format(
                              "Query expected to return other than {0} data rows, instead it returned {0}."
                            , result.dataRowsCount);
                        result.finalOutcome = this.NegativeOutcomeResult;
                    }
                    break;
                // Example: with IntA 5, a result of 7 rows passes; a result of 5 rows fails, and
                // the message reads "more than 5 data rows, instead it returned 5."
                case CheckValueOperator.Greater:
                    if (result.dataRowsCount > IntA && result.dataRowsCount != null)
                    {
                        result.finalOutcome = this.PositiveOutcomeResult;
                    }
                    else
                    {
                        result.evaluationMessage = String.Format(
                              "Query expected to return more than {0} data rows, instead it returned {1}."
                            , IntA, result.dataRowsCount);
                        result.finalOutcome = this.NegativeOutcomeResult;
                    }
                    break;
                case CheckValueOperator.GreaterOrEqual:
                    if (result.dataRowsCount >= IntA && result.dataRowsCount != null)
                    {
                        result.finalOutcome = this.PositiveOutcomeResult;
                    }
                    else
                    {
                        result.evaluationMessage = String.Format(
                              "Query expected to return not less than {0} data rows, instead it returned {1}."
                            , IntA, result.dataRowsCount);
                        result.finalOutcome = this.NegativeOutcomeResult;
                    }
                    break;
                case CheckValueOperator.Less:
                    if (result.dataRowsCount < IntA && result.dataRowsCount != null)
                    {
                        result.finalOutcome = this.PositiveOutcomeResult;
                    }
                    else
                    {
                        result.evaluationMessage = String.Format(
                              "Query expected to return less than {0} data rows, instead it returned {1}."
                            , IntA, result.dataRowsCount);
                        result.finalOutcome = this.NegativeOutcomeResult;
                    }
                    break;
                case CheckValueOperator.LessOrEqual:
                    if (result.dataRowsCount <= IntA && result.dataRowsCount != null)
                    {
                        result.finalOutcome = this.PositiveOutcomeResult;
                    }
                    else
                    {
                        result.evaluationMessage = String.Format(
                              "Query expected to return not more than {0} data rows, instead it returned {1}."
                            , IntA, result.dataRowsCount);
                        result.finalOutcome = this.NegativeOutcomeResult;
                    }
                    break;
                // Null, NotNull and Contains reach this branch, so with this check they always
                // give the negative outcome and an explanatory message.
                default:
                    result.evaluationMessage = String.Format(
                          "Evaluation condition operator is set to {0} which is not supported for data row coulmn count checking."
                        , CheckOperator);
                    result.finalOutcome = this.NegativeOutcomeResult;
                    break;
            }
        }
    }
}
