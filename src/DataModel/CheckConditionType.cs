namespace Syteto.SQLTester.DataModel
{
    /// <summary>
    /// Condition type that is expected to be met as expression evaluates.
    /// </summary>
    public enum CheckConditionType
    {
        Undefined
        , Crash
        , ReturnedResults
        , NumberOfRows
        , ColumnValue
    }
}
