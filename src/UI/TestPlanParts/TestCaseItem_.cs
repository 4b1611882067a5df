/*
 * List-item view model wrapping a TestCase, with a static SelectedItem shared by every item.
 * Setting IsSelected true makes this item the SelectedItem and raises the static
 * OnSelectedItemChanged. Changes to the wrapped TestCase refresh the "TestCase" binding. Dispose
 * removes the OnChanged subscription and should be called when the item is dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.UI;

namespace Syteto.SQLTester.UI.TestPlanParts
{
    public class TestCaseItem_ : UIControllerBase, IDisposable
    {
        /// <summary>
        /// Per-item event raised only by SetSelected, with the wrapped TestCase as sender.
        /// </summary>
        public EventHandler<EventArgs> OnSelected;

        /// <summary>
        /// Informs that selection state of the items has changed. This event is generated after all items have been  updated with aka IsSelected((false).
        /// </summary>
        public static EventHandler<EventArgs> OnSelectedItemChanged;


        public TestCaseItem_(TestCase testCase)
        {
            this.testCase = testCase;
            this.testCase.OnChanged += TestCaseChanged;
        }

        public TestCase TestCase
        {
            get { return testCase; }
        }

        public static TestCaseItem_ SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Assigning the current item again raises nothing.
                if (selectedItem != value)
                {
                    selectedItem = value;
                    if (OnSelectedItemChanged != null)
                    {
                        // The sender is the new SelectedItem, which may be null.
                        OnSelectedItemChanged(selectedItem, null);
                    }
                }
            }
        }

        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    // Only selecting updates SelectedItem. Clearing IsSelected leaves SelectedItem
                    // unchanged, and this setter does not clear other items' IsSelected.
                    if (isSelected)
                    {
                        SelectedItem = this;
                    }
                    NotifyPropertyChange("IsSelected,BackgroundColor");
                }
            }
        }

        public string BackgroundColor
        {
            // Blue when selected, fully transparent otherwise. BackgroundColor is notified
            // together with IsSelected.
            get { return isSelected ? "#FF40A0FF" : "#00000000"; }
        }

        public void Dispose()
        {
            if (testCase != null)
            {
                testCase.OnChanged -= TestCaseChanged;
            }
        }

        void TestCaseChanged(object sender, System.EventArgs e)
        {
            NotifyPropertyChange("TestCase");
        }

        public void SetSelected()
        {
            if (OnSelected != null)
            {
                OnSelected(TestCase, null);
            }
        }

        TestCase testCase;

        static TestCaseItem_ selectedItem;


        public void UpdateTestCase(TestCase newVersion)
        {
            // The wrapped object is kept and updated rather than replaced, so the OnChanged
            // subscription stays attached to it.
            TestCase.Update(newVersion);
            NotifyPropertyChange("TestCase");
        }
    }
}
