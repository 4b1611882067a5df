/*
 * Unit tests that call each check type's Evaluate on hand-built TestCaseResult objects, with no
 * database. The helper gives every check TestCasePassed for yes and TestFailed for no, so
 * finalOutcome shows which branch ran. Most tests also assert that evaluationMessage is set
 * exactly when the check fails. The column-value tests run under the invariant culture so that
 * decimal strings parse the same on every machine.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.DataModel.CheckTypes;
using Xunit;

namespace Syteto.SQLTester.Tests
{
    public class CheckTests
    {
        /// <summary>
        /// Both values differ from ConditionPassed and from each other, so each branch can be told
        /// apart.
        /// </summary>
        const CheckOutcome Yes = CheckOutcome.TestCasePassed;
        const CheckOutcome No = CheckOutcome.TestFailed;

        /// <summary>
        /// Overwrites whatever outcomes the check had and returns the same object Evaluate changed.
        /// </summary>
        static TestCaseResult Evaluate(TestResultCheck check, TestCaseResult result)
        {
            check.PositiveOutcomeResult = Yes;
            check.NegativeOutcomeResult = No;
            check.Evaluate(result);
            return result;
        }

        /// <summary>
        /// Builds what ReadRows leaves after a query that ran: count empty rows and a matching
        /// dataRowsCount.
        /// </summary>
        static TestCaseResult Rows(int count)
        {
            var result = new TestCaseResult { dataRowsCount = count };
            for (int i = 0; i < count; i++)
                result.rowsData.Add(new Dictionary<string, object>());
            return result;
        }

        [Fact]
        public void ErrorCheckPassesWithoutAnErrorAndReportsTheDatabaseError()
        {
            // Zero returned rows still counts as running without error.
            Assert.Equal(Yes, Evaluate(new Check_Error(), Rows(0)).finalOutcome);

            var failed = Evaluate(new Check_Error(), new TestCaseResult { errorMessage = "Invalid object name 'Orders'." });
            Assert.Equal(No, failed.finalOutcome);
            Assert.Equal("Invalid object name 'Orders'.", failed.evaluationMessage);
        }

        [Fact]
        public void ReturnedResultsNeedsAtLeastOneRow()
        {
            Assert.Equal(Yes, Evaluate(new Check_ReturnedResults(), Rows(2)).finalOutcome);
            var none = Evaluate(new Check_ReturnedResults(), Rows(0));
            Assert.Equal(No, none.finalOutcome);
            Assert.NotNull(none.evaluationMessage);
            // A fresh result has a null dataRowsCount, meaning the query never ran. That fails
            // just as zero rows does.
            Assert.Equal(No, Evaluate(new Check_ReturnedResults(), new TestCaseResult()).finalOutcome);
        }

        /// <summary>
        /// Contains is not in IntOperatorsList, and the last row shows it gives no even when the
        /// counts are equal (3 and 3).
        /// </summary>
        [Theory]
        [InlineData(CheckValueOperator.Equal, 3, 3, Yes)]
        [InlineData(CheckValueOperator.Equal, 2, 3, No)]
        [InlineData(CheckValueOperator.NotEqual, 2, 3, Yes)]
        [InlineData(CheckValueOperator.NotEqual, 3, 3, No)]
        [InlineData(CheckValueOperator.Greater, 4, 3, Yes)]
        [InlineData(CheckValueOperator.Greater, 3, 3, No)]
        [InlineData(CheckValueOperator.GreaterOrEqual, 3, 3, Yes)]
        [InlineData(CheckValueOperator.GreaterOrEqual, 2, 3, No)]
        [InlineData(CheckValueOperator.Less, 2, 3, Yes)]
        [InlineData(CheckValueOperator.Less, 3, 3, No)]
        [InlineData(CheckValueOperator.LessOrEqual, 3, 3, Yes)]
        [InlineData(CheckValueOperator.LessOrEqual, 4, 3, No)]
        [InlineData(CheckValueOperator.Contains, 3, 3, No)]
        public void NumberOfRowsComparesTheRowCount(CheckValueOperator op, int rows, int expected, CheckOutcome outcome)
        {
            var result = Evaluate(new Check_NumberOfRows { CheckOperator = op, IntA = expected }, Rows(rows));
            Assert.Equal(outcome, result.finalOutcome);
            Assert.Equal(outcome == No, result.evaluationMessage != null);
        }

        [Fact]
        public void NumberOfRowsFailsWhenTheQueryDidNotRun()
        {
            var notRun = new TestCaseResult();
            // With a null count, "<= 3" fails but "<> 3" passes. A query that never ran therefore
            // matches no number.
            Assert.Equal(No, Evaluate(new Check_NumberOfRows { CheckOperator = CheckValueOperator.LessOrEqual, IntA = 3 }, notRun).finalOutcome);
            Assert.Equal(Yes, Evaluate(new Check_NumberOfRows { CheckOperator = CheckValueOperator.NotEqual, IntA = 3 }, notRun).finalOutcome);
        }

        [Theory]
        [InlineData(CheckValueOperator.Null, null, null, Yes)]
        [InlineData(CheckValueOperator.Null, "", null, No)]
        [InlineData(CheckValueOperator.NotNull, "x", null, Yes)]
        [InlineData(CheckValueOperator.NotNull, null, null, No)]
        [InlineData(CheckValueOperator.Equal, "05", "5.0", Yes)]
        [InlineData(CheckValueOperator.Equal, "4", "5", No)]
        [InlineData(CheckValueOperator.Equal, "OPEN", "open", Yes)]
        [InlineData(CheckValueOperator.Equal, "0.0", "0", No)]
        [InlineData(CheckValueOperator.NotEqual, "Closed", "open", Yes)]
        [InlineData(CheckValueOperator.NotEqual, "5", "5", No)]
        [InlineData(CheckValueOperator.Contains, "reopened", "open", Yes)]
        [InlineData(CheckValueOperator.Contains, "OPEN", "open", No)]
        [InlineData(CheckValueOperator.Contains, null, "open", No)]
        [InlineData(CheckValueOperator.Less, "2.4", "2.5", Yes)]
        [InlineData(CheckValueOperator.Less, "2.5", "2.5", No)]
        [InlineData(CheckValueOperator.LessOrEqual, "2.9", "2", Yes)]
        [InlineData(CheckValueOperator.LessOrEqual, "3", "2", No)]
        [InlineData(CheckValueOperator.Greater, "2.6", "2.5", Yes)]
        [InlineData(CheckValueOperator.Greater, "abc", "2.5", No)]
        [InlineData(CheckValueOperator.GreaterOrEqual, "2", "2.9", Yes)]
        [InlineData(CheckValueOperator.GreaterOrEqual, "1", "2", No)]
        public void ColumnValueComparesTheFirstRowsColumn(CheckValueOperator op, string value, string expected, CheckOutcome outcome)
        {
            // Under cultures that use a comma decimal separator, "2.5" would not parse the same
            // way. The saved culture is restored in finally so later tests on this thread are
            // unaffected.
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var result = new TestCaseResult { dataRowsCount = 2 };
                result.rowsData.Add(new Dictionary<string, object>());
                // A null value leaves the key out entirely, so the Null and NotNull rows test a
                // missing column.
                if (value != null)
                    result.rowsData[0]["total"] = value;
                // The second row's "999" would flip several greater-than and less-than cases if it
                // were read. That proves only the first row is compared.
                result.rowsData.Add(new Dictionary<string, object> { { "total", "999" } });

                // The padded, capitalised column name only matches the key "total" if the check
                // trims and lower-cases StrA, as ReadRows does for column names. Sample rows: "05"
                // equals "5.0" as numbers, "OPEN" equals "open" ignoring case, Contains is
                // case-sensitive, and "abc" is not greater than "2.5".
                result = Evaluate(new Check_ColumnValue { StrA = " Total ", StrB = expected, CheckOperator = op }, result);
                Assert.Equal(outcome, result.finalOutcome);
                Assert.Equal(outcome == No, result.evaluationMessage != null);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
