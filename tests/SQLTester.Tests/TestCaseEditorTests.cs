/*
 * Drives the test-case editor's controller with no window. Picking outcome items on check rows
 * grows or trims the case's chain of checks. Editing a row's operator and integer text writes
 * through to the check underneath.
 */
using System;
using System.Linq;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.DataModel.CheckTypes;
using Syteto.SQLTester.UI;
using Syteto.SQLTester.UI.TestCaseDetailsParts;
using Xunit;

namespace Syteto.SQLTester.Tests
{
    public class TestCaseEditorTests
    {
        static TestCaseEditorTests()
        {
            // WPF registers the pack:// scheme that the outcome items' images use; Mono has no WPF.
            if (!UriParser.IsKnownScheme("pack"))
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
        }

        [Fact]
        public void ChoosingOkContinueGrowsTheChainAndAnEndingOutcomeTrimsIt()
        {
            var editor = new TestCaseDetailsWindow_(new TestCase { Key = "A0001", Name = "Orders" });
            // A new case starts with a single error check.
            Assert.Single(editor.ResultCheckItems);

            editor.ResultCheckItems[0].PositiveOutcomeResultItem = OutcomeResultItem_.GetFor(CheckOutcome.ConditionPassed);
            // Choosing "continue" as the yes outcome on the last row appends the next check type:
            // error, then returned results, then row count.
            editor.ResultCheckItems[1].PositiveOutcomeResultItem = OutcomeResultItem_.GetFor(CheckOutcome.ConditionPassed);
            Assert.Equal(new[] { typeof(Check_Error), typeof(Check_ReturnedResults), typeof(Check_NumberOfRows) },
                editor.TestCase.Checks.Select(c => c.GetType()));

            var rows = editor.ResultCheckItems[2];
            rows.SelectedCompareOperatorItem = CheckValueOperatorItem.IntOperatorsList.Single(i => i.Operator == CheckValueOperator.Less);
            // The surrounding spaces show that the text is trimmed before it becomes IntA.
            rows.IntAText = " 7 ";
            Assert.Equal(CheckValueOperator.Less, editor.TestCase.Checks[2].CheckOperator);
            Assert.Equal(7, editor.TestCase.Checks[2].IntA);
            // Assert.Same passes only because GetFor returns the same instance that the integer
            // list holds.
            Assert.Same(rows.SelectedCompareOperatorItem, CheckValueOperatorItem.GetFor(CheckValueOperator.Less));

            // An ending outcome on the first row drops every later row and check.
            editor.ResultCheckItems[0].PositiveOutcomeResultItem = OutcomeResultItem_.GetFor(CheckOutcome.TestCasePassed);
            Assert.Single(editor.ResultCheckItems);
            Assert.Single(editor.TestCase.Checks);
        }
    }
}
