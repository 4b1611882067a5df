namespace Syteto.SQLTester.DataModel
{
    /// <summary>
    /// Condition type that is expectedto be met as expression evaluates.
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
