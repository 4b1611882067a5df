namespace Syteto.SQLTester.DataModel
{
    public enum CheckOutcome
    {
          TestCaseFailed   //0 = [default] fail only current test case, while scripts continue
        , TestFailed       //1 = stop the script and with failed test ending
        , TestCasePassed   //2 = mark test case check successful, and terminate the script with OK test ending
        , ConditionPassed  //3 = do nothing and go for the next check, or finish the test run and report OK, if it was the last test case in the set.
    }
}
