using System.Collections.Generic;

namespace Syteto.SQLTester.DataModel
{
    /// <summary>
    /// What a test case's SQL returned, and the outcome its checks gave.
    /// </summary>
    public class TestCaseResult
    {
        /// <summary>One dictionary per returned row, keyed by the trimmed lower-case column name; DBNull is null.</summary>
        public List<Dictionary<string, object>> rowsData = new List<Dictionary<string, object>>();

        /// <summary>Null when the query did not run.</summary>
        public int? dataRowsCount;

        /// <summary>The database's error, null when the SQL ran without one.</summary>
        public string errorMessage;

        public CheckOutcome finalOutcome;

        public string evaluationMessage;
    }
}
