/*
 * Pairs each comparison operator with the text the editor shows for it. There are two lists: every
 * operator, and the subset used for row counts. GetFor maps a stored operator back to its list
 * item, so a ComboBox bound to either list can preselect it.
 */
using System.Collections.Generic;
using Syteto.SQLTester.DataModel;

namespace Syteto.SQLTester.UI.TestCaseDetailsParts
{
    /// <summary>
    /// An operator with its display name. The lists share their instances, so a ComboBox's
    /// SelectedItem from GetFor matches an item of either list.
    /// </summary>
    public class CheckValueOperatorItem
    {
        public CheckValueOperator Operator { get; private set; }

        public string Name { get; private set; }

        public CheckValueOperatorItem(CheckValueOperator op, string name)
        {
            Operator = op;
            Name = name;
        }

        /// <summary>
        /// Linear search over the full list. An operator that is not listed gives null.
        /// </summary>
        public static CheckValueOperatorItem GetFor(CheckValueOperator op)
        {
            foreach (CheckValueOperatorItem item in AllOperatorsList)
            {
                if (item.Operator == op)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Static initializers run in text order. This list must stay above IntOperatorsList, or
        /// that list would index a null field. Its order also matters: IntOperatorsList picks
        /// entries by position, so indexes 2 to 7 are Equal through LessOrEqual. Inserting or
        /// moving an entry here changes which operators the row-count editor offers.
        /// </summary>
        public static IList<CheckValueOperatorItem> AllOperatorsList = new List<CheckValueOperatorItem>()
        {
            new CheckValueOperatorItem(CheckValueOperator.Null, "is NULL"),
            new CheckValueOperatorItem(CheckValueOperator.NotNull, "is not NULL"),
            new CheckValueOperatorItem(CheckValueOperator.Equal, "="),
            new CheckValueOperatorItem(CheckValueOperator.NotEqual, "<>"),
            new CheckValueOperatorItem(CheckValueOperator.Greater, ">"),
            new CheckValueOperatorItem(CheckValueOperator.GreaterOrEqual, ">="),
            new CheckValueOperatorItem(CheckValueOperator.Less, "<"),
            new CheckValueOperatorItem(CheckValueOperator.LessOrEqual, "<="),
            new CheckValueOperatorItem(CheckValueOperator.Contains, "contains")
        };

        /// <summary>
        /// The operators that Check_NumberOfRows evaluates.
        /// </summary>
        public static IList<CheckValueOperatorItem> IntOperatorsList = new List<CheckValueOperatorItem>()
        {
            AllOperatorsList[2],
            AllOperatorsList[3],
            AllOperatorsList[4],
            AllOperatorsList[5],
            AllOperatorsList[6],
            AllOperatorsList[7]
        };
    }
}
