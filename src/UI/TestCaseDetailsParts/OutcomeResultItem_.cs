/*
 * Pairs each CheckOutcome with a display name and a button image. One shared instance per outcome
 * lives in AllItems. GetFor looks up that shared instance, and NegativeOutcomeItems reuses
 * AllItems' last three entries, so the same objects appear in both lists.
 */
using System;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.UI;
using System.Collections;
using System.Collections.Generic;

namespace Syteto.SQLTester.UI.TestCaseDetailsParts
{
    public class OutcomeResultItem_ : UIControllerBase
    {
        public CheckOutcome Result { get; private set; }

        public string Name { get; private set; }

        public Uri ImageSource { get; private set; }

        public OutcomeResultItem_(CheckOutcome result)
        {
            this.Result = result;
            // Any outcome other than these four leaves Name and ImageSource null.
            switch (Result)
            {
                case CheckOutcome.ConditionPassed:
                    Name = "Ok - Continue";
                    // Pack URIs point at images compiled as resources into the SQLTester assembly.
                    ImageSource = new Uri("pack://application:,,,/SQLTester;component/Resources/Buttons/arrowdowngreen.png");
                    break;
                case CheckOutcome.TestCasePassed:
                    Name = "Case Pass";
                    ImageSource = new Uri("pack://application:,,,/SQLTester;component/Resources/Buttons/tickgreen.png");
                    break;
                case CheckOutcome.TestCaseFailed:
                    Name = "Case Failed";
                    ImageSource = new Uri("pack://application:,,,/SQLTester;component/Resources/Buttons/xred.png");
                    break;
                case CheckOutcome.TestFailed:
                    Name = "Test Failed";
                    ImageSource = new Uri("pack://application:,,,/SQLTester;component/Resources/Buttons/xincirclered.png");
                    break;
            }
        }

        /// <summary>
        /// Linear search returning the shared instance, so repeated calls for one outcome give the
        /// same object. It returns null for an outcome not in AllItems.
        /// </summary>
        public static OutcomeResultItem_ GetFor(CheckOutcome result)
        {
            foreach (OutcomeResultItem_ item in AllItems)
            {
                if (item.Result == result)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Static initializers run in textual order, so AllItems must stay declared above
        /// NegativeOutcomeItems. Otherwise indexing it would fail during type initialization.
        /// </summary>
        public static IList<OutcomeResultItem_> AllItems = new List<OutcomeResultItem_>()
        {
            new OutcomeResultItem_(CheckOutcome.ConditionPassed),
            new OutcomeResultItem_(CheckOutcome.TestCasePassed),
            new OutcomeResultItem_(CheckOutcome.TestCaseFailed),
            new OutcomeResultItem_(CheckOutcome.TestFailed)
        };

        /// <summary>
        /// Indexes 1 to 3 hold TestCasePassed, TestCaseFailed and TestFailed, so only
        /// ConditionPassed is left out.
        /// </summary>
        public static IList<OutcomeResultItem_> NegativeOutcomeItems = new List<OutcomeResultItem_>()
        {
            AllItems[1],
            AllItems[2],
            AllItems[3]
        };

    }
}
