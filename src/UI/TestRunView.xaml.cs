/*
 * Hosts the test run view. A new TestRunView_ is set as data context before the XAML loads, and DC
 * gives typed access to it.
 */
using System.Windows;
using System.Windows.Controls;
using Syteto.SQLTester.UI.TestPlanParts;
using Syteto.SQLTester.DataModel;

namespace Syteto.SQLTester.UI
{
    public partial class TestRunView : UserControl
    {
        #region Constructors...
        
        public TestRunView()
        {
            DataContext = new TestRunView_();
            InitializeComponent();
        }
        
        #endregion // Constructors...
        #region Properties...
        
        public TestRunView_ DC
        {
            get { return DataContext as TestRunView_; }
        }
        
        #endregion // Properties...
    }
}
