/*
 * Controller behind the test case details window. It edits a working TestCase, either a fresh one
 * with a new key or one built from an existing case. It wraps each of the case's checks in a
 * ConditionEvaluationElement_ whose changes trigger a rebuild of the check chain.
 * MakeupEvaluationList keeps that chain ordered and complete. CheckForSaving checks the key and
 * name before the caller saves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syteto.SQLTester.UI.TestCaseDetailsParts;
using Syteto.SQLTester.UI.TestCaseDetailsParts.ConditionForms;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.DataModel.CheckTypes;
using Syteto.SQLTester.UI.TestPlanParts;

namespace Syteto.SQLTester.UI
{
    public class TestCaseDetailsWindow_ : UIControllerBase
    {
        #region Various attributes...

        /// <summary>
        /// Null for a new test case. It is passed to the key-uniqueness check so the edited case
        /// can be told apart from the others.
        /// </summary>
        private TestCase originalTestCase;
        /// <summary>
        /// The working copy that the edits and check-list changes are applied to.
        /// </summary>
        private TestCase testCase;
        private ObservableCollection<ConditionEvaluationElement_> evaluationItems;
        
        #endregion // Various attributes...

        #region Constructors...

        public TestCaseDetailsWindow_()
        {
            // A new case takes its key from the test plan before its checks are wrapped.
            testCase = new TestCase()
            {
                Key = App.TestPlan.GetNewTestCaseKey()
            };
            evaluationItems = new ObservableCollection<ConditionEvaluationElement_>();
            if(testCase != null)
            {
                foreach(var ck in testCase.Checks)
                {
                    // Each element gets its position in the list as its index, counting from 0.
                    var e = new ConditionEvaluationElement_(evaluationItems.Count, ck);
                    e.OnChange += EvaluationItemChanged;
                    evaluationItems.Add(e);
                }
            }
            MakeupEvaluationList();
        }

        public TestCaseDetailsWindow_(TestCase testCase)
        {
            originalTestCase = testCase;
            // Edits go to a new TestCase built from the passed one; the passed case is kept
            // separately in originalTestCase.
            this.testCase = new TestCase(testCase);
            evaluationItems = new ObservableCollection<ConditionEvaluationElement_>();
            if(this.testCase != null)
            {
                foreach(var ck in this.testCase.Checks)
                {
                    var e = new ConditionEvaluationElement_(evaluationItems.Count, ck);
                    e.OnChange += EvaluationItemChanged;
                    evaluationItems.Add(e);
                }
            }
            MakeupEvaluationList();
        }

        #endregion // Constructors...
        #region Properties...

        public TestCase TestCase { get { return testCase; } }
        public string Title
        {
            get
            {
                return String.Format("Test Case {0}", testCase.Key);
            }
        }
        public string TestCaseKey
        {
            get { return testCase.Key; }
            set
            {
                testCase.Key = value;
                NotifyPropertyChange("TestCaseKey");
            }
        }
        public string TestCaseName
        {
            get { return testCase.Name; }
            set
            {
                testCase.Name = value;
                NotifyPropertyChange("TestCaseName");
            }
        }
        public string TestCaseDescription
        {
            get { return testCase.Description; }
            set
            {
                testCase.Description = value;
                NotifyPropertyChange("TestCaseDescription");
            }
        }
        public string TestCaseSQLScript
        {
            get { return testCase.SQLScript; }
            set
            {
                testCase.SQLScript = value;
                NotifyPropertyChange("TestCaseSQLScript");
            }
        }
        public IList<ConditionEvaluationElement_> ResultCheckItems
        {
            get { return evaluationItems; }
        }

        #endregion // Properties...
        #region Public functions...

        public void Refresh()
        {
            // All field names go in one call, joined by commas.
            NotifyPropertyChange("Title,TestCaseKey,TestCaseName,TestCaseDescription,TestCaseSQLScript");
        }

        public bool CheckForSaving()
        {
            // Key and Name are written straight to testCase, so no change notification is raised.
            // Whitespace-only text trims to "", which the checks below treat as empty.
            testCase.Key = !string.IsNullOrEmpty(testCase.Key) ? testCase.Key.Trim() : null;
            testCase.Name = !string.IsNullOrEmpty(testCase.Name) ? testCase.Name.Trim() : null;
            // Checks run in order: key present, key unique, name present. The first failure sets
            // ErrorMessageText and returns false.
            if (string.IsNullOrEmpty(TestCaseKey))
            {
                ErrorMessageText = "Key must be specified! Please specify the value for the Key and then click Save.";
                return false;
            }
            if (!App.TestPlan.IsUniqueKey(TestCaseKey, originalTestCase))
            {
                ErrorMessageText = "Key must be unique! There is already a Test Case in this Test Plan that has this Key. Please specify some other value for Key and then click Save.";
                return false;
            }
            if (string.IsNullOrEmpty(TestCaseName))
            {
                ErrorMessageText = "Name must be specified! Please specify the value for the Name and then click Save.";
                return false;
            }
            return true;
        }

        #endregion // Public functions...
        #region Private functions...

        /// <summary>
        /// Any change in a check element rebuilds the chain, since changing a positive outcome can
        /// add or drop the checks that follow it.
        /// </summary>
        private void EvaluationItemChanged(object sender, EventArgs e)
        {
            MakeupEvaluationList();
        }

        /// <summary>
        /// Keeps the chain rule: every check except the last passes on with ConditionPassed, and
        /// the first check whose positive outcome is anything else ends the chain. Checks after
        /// that one are removed from both the test case and the list. A new default check is
        /// appended when the chain ends in ConditionPassed or is empty.
        /// </summary>
        private void MakeupEvaluationList()
        {
            List<ConditionEvaluationElement_> toRemove = new List<ConditionEvaluationElement_>();
            bool found = false;
            foreach(var it in evaluationItems)
            {
                if(found)
                {
                    toRemove.Add(it);
                    continue;
                }
                // For example, with outcomes [ConditionPassed, TestCasePassed, X], the second item
                // sets found, so the third is removed.
                if(it.PositiveOutcomeResultItem.Result != CheckOutcome.ConditionPassed)
                {
                    found = true;
                }
            }
            foreach(var it in toRemove)
            {
                TestCase.Checks.Remove(it.Check);
                // The handler is detached so a removed element no longer triggers rebuilds.
                it.OnChange -= EvaluationItemChanged;
                evaluationItems.Remove(it);
            }

            var last = (evaluationItems.Count > 0) ? evaluationItems[evaluationItems.Count - 1] : null;
            // For example, if the second item changes to ConditionPassed, the count is 2, so a
            // NumberOfRows check is appended.
            if(last == null || last.PositiveOutcomeResultItem.Result == CheckOutcome.ConditionPassed)
            {
                TestResultCheck newTestResultCheck = null;
                // The default kind depends on position: first Check_Error, then ReturnedResults,
                // then NumberOfRows >= 1, then ColumnValue checks from the fourth onward.
                switch(evaluationItems.Count)
                {
                    case 0:
                        newTestResultCheck = new Check_Error()
                        {
                            NegativeOutcomeResult = CheckOutcome.TestCaseFailed,
                            PositiveOutcomeResult = CheckOutcome.TestCasePassed,
                        };
                        break;
                    case 1:
                        newTestResultCheck = new Check_ReturnedResults()
                        {
                            NegativeOutcomeResult = CheckOutcome.TestCaseFailed,
                            PositiveOutcomeResult = CheckOutcome.TestCasePassed,
                        };
                        break;
                    case 2:
                        newTestResultCheck = new Check_NumberOfRows()
                        {
                            IntA = 1,
                            CheckOperator = CheckValueOperator.GreaterOrEqual,
                            NegativeOutcomeResult = CheckOutcome.TestCaseFailed,
                            PositiveOutcomeResult = CheckOutcome.TestCasePassed,
                        };
                        break;
                    default:
                        newTestResultCheck = new Check_ColumnValue()
                        {
                            StrA = "Column",
                            StrB = "Value",
                            CheckOperator = CheckValueOperator.Equal,
                            NegativeOutcomeResult = CheckOutcome.TestCaseFailed,
                            PositiveOutcomeResult = CheckOutcome.TestCasePassed,
                        };
                        break;
                }
                TestCase.Checks.Add(newTestResultCheck);
                var e = new ConditionEvaluationElement_(evaluationItems.Count, newTestResultCheck);
                e.OnChange += EvaluationItemChanged;
                evaluationItems.Add(e);
            }
            NotifyPropertyChange("ResultCheckItems");
        }

        #endregion // Private functions...
    }
}
