/*
 * Hosts the test plan list. Its data context, a new TestPlanView_, is set before
 * InitializeComponent so bindings see it. Dispose forwards to that controller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syteto.SQLTester.DataModel;

namespace Syteto.SQLTester.UI
{
    public partial class TestPlanView : UserControl, IDisposable
    {
        #region Constructors...
        
        public TestPlanView()
        {
            DataContext = new TestPlanView_();
            InitializeComponent();
        }
        
        #endregion // Constructors...
        #region Properties...
        
        public TestPlanView_ DC
        {
            get { return DataContext as TestPlanView_; }
        }
        
        #endregion // Properties...

        public void Dispose()
        {
            DC.Dispose();
        }
    }
}
