/*
 * Dialog for a test case. Each constructor sets a TestCaseDetailsWindow_ as DataContext before
 * InitializeComponent so bindings resolve. Save closes with DialogResult true only after
 * CheckForSaving approves, while Cancel closes with false.
 */
using System.Windows;
using Syteto.SQLTester.DataModel;

namespace Syteto.SQLTester.UI
{
    /// <summary>
    /// Interaction logic for TestCaseDetailsWindow.xaml
    /// </summary>
    public partial class TestCaseDetailsWindow : Window
    {
        public TestCaseDetailsWindow()
        {
            DataContext = new TestCaseDetailsWindow_();
            InitializeComponent();
        }

        public TestCaseDetailsWindow(TestCase testCase)
        {
            DataContext = new TestCaseDetailsWindow_(testCase);
            InitializeComponent();
        }

        public TestCaseDetailsWindow_ DC
        {
            get { return DataContext as TestCaseDetailsWindow_; }
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btSave_Click(object sender, RoutedEventArgs e)
        {
            // When the view model rejects the data, the window stays open so the user can correct
            // it.
            if (!DC.CheckForSaving())
            {
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

    }
}
