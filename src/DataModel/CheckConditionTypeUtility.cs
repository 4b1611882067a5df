/*
 * Converts between CheckConditionType values and their text names, for example when reading or
 * writing saved checks. GetName returns the member's name and returns null for Undefined or any
 * unlisted value. GetByName ignores case, so "NUMBERofrows" gives NumberOfRows. Each named member
 * therefore round-trips through both calls, and Undefined comes back as Undefined.
 */
using System;

namespace Syteto.SQLTester.DataModel
{
    internal class CheckConditionTypeUtility
    {
        #region Public functions...
        
        internal static string GetName(CheckConditionType t)
        {
            switch(t)
            {
                case CheckConditionType.Undefined: return null;
                case CheckConditionType.Crash: return "Crash";
                case CheckConditionType.ReturnedResults: return "ReturnedResults";
                case CheckConditionType.NumberOfRows: return "NumberOfRows";
                case CheckConditionType.ColumnValue: return "ColumnValue";
            }
            return null;
        }
        
        internal static CheckConditionType GetByName(string name)
        {
            // A null, empty or unrecognised name falls back to Undefined rather than throwing.
            if (String.IsNullOrEmpty(name))
                return CheckConditionType.Undefined;
            
            // Lower-casing with the invariant culture lets the match ignore case the same way on
            // every machine locale.
            switch (name.ToLowerInvariant())
            {
                case "crash":
                    return CheckConditionType.Crash;
                case "returnedresults":
                    return CheckConditionType.ReturnedResults;
                case "numberofrows":
                    return CheckConditionType.NumberOfRows;
                case "columnvalue":
                    return CheckConditionType.ColumnValue;
            }
            return CheckConditionType.Undefined;
        }

        #endregion // Public functions...
    }
}
