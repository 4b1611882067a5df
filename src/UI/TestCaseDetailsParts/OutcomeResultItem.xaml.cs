/*
 * Code-behind for one outcome row. DataContext is not set here and is left to the host. DC casts
 * it with "as", so DC is null when the context is not an OutcomeResultItem_.
 */
using System.Windows;
using System.Windows.Controls;
using Syteto.SQLTester;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.DataModel.CheckTypes;
using Syteto.SQLTester.UI.TestCaseDetailsParts;

namespace Syteto.SQLTester.UI.TestCaseDetailsParts
{
    public partial class OutcomeResultItem : UserControl
    {
        #region Constructors...
        
        public OutcomeResultItem()
        {
            InitializeComponent();
        }
        
        #endregion // Constructors...
        #region Properties...
        
        public OutcomeResultItem_ DC
        {
            get { return DataContext as OutcomeResultItem_; }
        }
        
        #endregion // Properties...
    }
}
