/*
 * Converts between CheckOutcome values and their text names. GetName gives null for any value
 * outside the four listed. GetByName ignores case, and it maps null, empty or unrecognised text to
 * TestFailed, so stored outcomes that cannot be read are treated as a failed test rather than
 * raising an error.
 */
using System;

namespace Syteto.SQLTester.DataModel
{
    internal class CheckOutcomeUtility
    {
        #region Public functions...
        
        internal static string GetName(CheckOutcome t)
        {
            switch(t)
            {
                case CheckOutcome.TestCaseFailed: return "TestCaseFailed";
                case CheckOutcome.TestFailed: return "TestFailed";
                case CheckOutcome.TestCasePassed: return "TestCasePassed";
                case CheckOutcome.ConditionPassed: return "ConditionPassed";
            }
            return null;
        }
        
        internal static CheckOutcome GetByName(string name)
        {
            // Missing text defaults to TestFailed, the same fallback used for unknown names below.
            if (String.IsNullOrEmpty(name))
                return CheckOutcome.TestFailed;
            
            switch (name.ToLowerInvariant())
            {
                case "testcasefailed":
                    return CheckOutcome.TestCaseFailed;
                case "testfailed":
                    return CheckOutcome.TestFailed;
                case "testcasepassed":
                    return CheckOutcome.TestCasePassed;
                case "conditionpassed":
                    return CheckOutcome.ConditionPassed;
            }
            return CheckOutcome.TestFailed;
        }

        #endregion // Public functions...
    }
}
