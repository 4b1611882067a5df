/*
 * Tests how a test case item reads a query's returned rows and then runs its ordered checks
 * against them. Returned loads a one-column DataTable's reader into a fresh result through
 * ReadRows, and Item wraps a test case holding only the given checks. Each fact evaluates a chain,
 * then inspects the outcome, pass flag, result text and error message.
 */
using System;
using System.Data;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.DataModel.CheckTypes;
using Syteto.SQLTester.UI.TestRunParts;
using Xunit;

namespace Syteto.SQLTester.Tests
{
    public class TestRunTests
    {
        static TestCaseResult Returned(params object[] totals)
        {
            var table = new DataTable();
            // The padded, capitalised column name lets the first fact show that row keys come out
            // trimmed and lower-cased as "total".
            table.Columns.Add(" Total ", typeof(object));
            foreach (var t in totals)
                table.Rows.Add(t);
            var result = new TestCaseResult();
            TestCaseItem_.ReadRows(table.CreateDataReader(), result);
            return result;
        }

        static TestCaseItem_ Item(params TestResultCheck[] checks)
        {
            var tc = new TestCase();
            // Clearing first means only the checks passed in are evaluated, in the order given.
            tc.Checks.Clear();
            tc.Checks.AddRange(checks);
            return new TestCaseItem_(tc);
        }

        [Fact]
        public void ReturnedRowsAreKeyedByTrimmedLowerCaseNamesWithNulls()
        {
            // A DBNull cell is expected to be stored as a plain null under its key.
            var result = Returned(5, DBNull.Value);
            Assert.Equal(2, result.dataRowsCount);
            Assert.Equal(5, result.rowsData[0]["total"]);
            Assert.Null(result.rowsData[1]["total"]);
        }

        [Fact]
        public void PassingChainReturnsConditionPassed()
        {
            var item = Item(
                new Check_Error { PositiveOutcomeResult = CheckOutcome.ConditionPassed },
                new Check_ReturnedResults { PositiveOutcomeResult = CheckOutcome.TestCasePassed, NegativeOutcomeResult = CheckOutcome.TestFailed },
                new Check_NumberOfRows { CheckOperator = CheckValueOperator.Equal, IntA = 9, NegativeOutcomeResult = CheckOutcome.TestFailed });
            // Before any evaluation the result text is empty rather than PASS or FAILED.
            Assert.Equal("", item.ResultText);

            // One row is returned, and the asserted outcome is ConditionPassed even though the
            // last check expects 9 rows.
            Assert.Equal(CheckOutcome.ConditionPassed, item.Evaluate(Returned(5)));
            Assert.True(item.IsExecuted);
            Assert.True(item.IsPass);
            Assert.Equal("PASS", item.ResultText);
            Assert.Null(item.ErrorMessageText);

            // A lone check whose positive outcome is ConditionPassed also yields ConditionPassed
            // for the whole item.
            var ranOut = Item(new Check_ReturnedResults { PositiveOutcomeResult = CheckOutcome.ConditionPassed });
            Assert.Equal(CheckOutcome.ConditionPassed, ranOut.Evaluate(Returned(5)));
        }

        [Fact]
        public void FailingCheckEndsTheChainWithItsOutcomeAndMessage()
        {
            var item = Item(
                new Check_Error { PositiveOutcomeResult = CheckOutcome.ConditionPassed },
                new Check_NumberOfRows { CheckOperator = CheckValueOperator.Equal, IntA = 2, PositiveOutcomeResult = CheckOutcome.ConditionPassed, NegativeOutcomeResult = CheckOutcome.TestFailed },
                new Check_ReturnedResults { PositiveOutcomeResult = CheckOutcome.TestCasePassed });

            // One returned row against an expected 2 gives the row check's negative outcome,
            // TestFailed, with the message asserted below.
            Assert.Equal(CheckOutcome.TestFailed, item.Evaluate(Returned(5)));
            Assert.False(item.IsPass);
            Assert.Equal("FAILED", item.ResultText);
            Assert.Equal("Query expected to return 2 data rows, instead it returned 1.", item.ErrorMessageText);

            // Reset clears both the executed flag and the stored error message.
            item.Reset();
            Assert.False(item.IsExecuted);
            Assert.Null(item.ErrorMessageText);

            var sqlError = Item(new Check_Error { PositiveOutcomeResult = CheckOutcome.TestCasePassed, NegativeOutcomeResult = CheckOutcome.TestCaseFailed });
            // With an error message set on the result, the error check takes its negative outcome,
            // and the SQL error text becomes the item's message.
            Assert.Equal(CheckOutcome.TestCaseFailed, sqlError.Evaluate(new TestCaseResult { errorMessage = "Incorrect syntax near 'FORM'." }));
            Assert.Equal("Incorrect syntax near 'FORM'.", sqlError.ErrorMessageText);
        }
    }
}
