using System;
using System.Collections.Generic;
using System.Data;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.Utility;

namespace Syteto.SQLTester.UI.TestRunParts
{
    /// <summary>
    /// One test case of a run: runs its SQL, walks its chain of checks and holds the result.
    /// </summary>
    public class TestCaseItem_ : UIControllerBase
    {
        TestCase testCase;
        CheckOutcome? outcome;
        TimeSpan? timeElapsed;

        public TestCaseItem_(TestCase testCase)
        {
            this.testCase = testCase;
        }

        public TestCase TestCase
        {
            get { return testCase; }
        }

        public bool IsExecuted
        {
            get { return outcome.HasValue; }
        }

        public bool IsPass
        {
            get { return outcome == CheckOutcome.ConditionPassed; }
        }

        public string ResultText
        {
            get { return !IsExecuted ? string.Empty : IsPass ? "PASS" : "FAILED"; }
        }

        public string TimeElapsed
        {
            get { return timeElapsed.HasValue ? timeElapsed.Value.ToString(@"hh\:mm\:ss") : string.Empty; }
        }

        public void Reset()
        {
            outcome = null;
            timeElapsed = null;
            ErrorMessageText = null;
            NotifyPropertyChange("IsExecuted,IsPass,ResultText,TimeElapsed");
        }

        /// <summary>
        /// Runs the case's SQL on the session's connection and walks its checks. An SQL error is
        /// recorded for the checks, not thrown.
        /// </summary>
        public CheckOutcome Run()
        {
            var start = DateTime.Now;
            var result = new TestCaseResult();
            try
            {
                using (var reader = App.DbConnection.OpenQuery(testCase.SQLScript))
                {
                    ReadRows(reader, result);
                }
            }
            catch (Exception ex)
            {
                result.errorMessage = ex.Message;
            }
            timeElapsed = DateTime.Now - start;
            return Evaluate(result);
        }

        /// <summary>
        /// Reads the returned rows into the result, keyed by trimmed lower-case column names.
        /// </summary>
        internal static void ReadRows(IDataReader reader, TestCaseResult result)
        {
            while (reader.Read())
            {
                var row = new Dictionary<string, object>();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    row[reader.GetName(i).Trim().ToLowerInvariant()] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                }
                result.rowsData.Add(row);
            }
            result.dataRowsCount = result.rowsData.Count;
        }

        /// <summary>
        /// Evaluates the checks in order while they give ConditionPassed. A passed case returns
        /// ConditionPassed; TestCaseFailed and TestFailed are returned as they are.
        /// </summary>
        internal CheckOutcome Evaluate(TestCaseResult result)
        {
            var ending = CheckOutcome.ConditionPassed;
            foreach (var check in testCase.Checks)
            {
                check.Evaluate(result);
                ending = result.finalOutcome;
                if (ending != CheckOutcome.ConditionPassed)
                    break;
            }
            outcome = (ending == CheckOutcome.TestCasePassed) ? CheckOutcome.ConditionPassed : ending;
            ErrorMessageText = IsPass ? null : result.evaluationMessage;
            NotifyPropertyChange("IsExecuted,IsPass,ResultText,TimeElapsed");
            return outcome.Value;
        }
    }
}
