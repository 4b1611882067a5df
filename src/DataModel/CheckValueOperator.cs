/*
 * Comparison operators for checks; Check_NumberOfRows handles Equal through LessOrEqual.
 */
namespace Syteto.SQLTester.DataModel
{
    public enum CheckValueOperator
    {
        Null
        ,NotNull
        ,Equal
        ,NotEqual
        ,Greater
        ,GreaterOrEqual
        ,Less
        ,LessOrEqual
        ,Contains
    }
}
