/*
 * Mirrors the application's test plan as a list of TestCaseItem_ entries with a single selection.
 * Each plan change rebuilds the whole list, keeping the selected case or moving the selection to
 * the case passed as sender. Items raise OnSelected, and the handler then marks only that case as
 * selected. Dispose must be called to detach from the application-wide event.
 */
using System;
using System.Collections.ObjectModel;
using Syteto.SQLTester.UI.TestPlanParts;
using Syteto.SQLTester.DataModel;

namespace Syteto.SQLTester.UI
{
    public class TestPlanView_ : UIControllerBase, IDisposable
    {
        #region Public attributes...

        public ObservableCollection<TestCaseItem_> TestCaseItems { get; private set; }

        #endregion // Public attributes...
        #region Constructors...
        
        public TestPlanView_()
        {
            TestCaseItems = new ObservableCollection<TestCaseItem_>();
			App.OnTestPlanChanged += TestPlanChanged;
            // Passing this as sender, which is not a TestCase, builds the first list with nothing
            // selected because the list starts empty.
            TestPlanChanged(this, null);
        }
        
        #endregion // Constructors...

        /// <summary>
        /// Stops listening to plan changes, so a replaced view no longer rebuilds or selects.
        /// </summary>
        public void Dispose()
        {
            App.OnTestPlanChanged -= TestPlanChanged;
            foreach (var it in TestCaseItems)
            {
                it.Dispose();
            }
        }

		#region Private functions...

		private void TestPlanChanged(object sender, EventArgs e)
        {
            // A TestCase passed as sender becomes the selection. Otherwise the currently selected
            // item's case is kept, and the last one wins if several are marked.
            var selectedTestCase = sender as TestCase;
            if (selectedTestCase == null)
            {
                foreach (var it in TestCaseItems)
                {
                    if (it.IsSelected)
                    {
                        selectedTestCase = it.TestCase;
                    }
                }
            }
            foreach (var it in TestCaseItems)
            {
                // Old items are unsubscribed and disposed before the list is cleared, so discarded
                // items do not keep raising selection events.
                it.OnSelected -= ItemSelected;
                it.Dispose();
            }
            TestCaseItems.Clear();
            foreach (var it in App.TestPlan.Items)
            {
                var item = new TestCaseItem_(it);
                // Selection is matched by reference against the plan's item objects.
                item.IsSelected = (it == selectedTestCase);
                item.OnSelected += ItemSelected;
                TestCaseItems.Add(item);
            }
        }
        
        private void ItemSelected(object sender, EventArgs e)
        {
            foreach (var it in TestCaseItems)
            {
                // The sender is the selected TestCase; comparing by reference leaves exactly the
                // items holding that object selected.
                it.IsSelected = (it.TestCase == sender);
            }
        }

		#endregion // Private functions...
    }
}
