/*
 * Code-behind for the column-value condition form. The data context is set to the element being
 * edited before the XAML is loaded, so bindings see it as they are created, and DC gives typed
 * access to it.
 */
using System.Windows;
using System.Windows.Controls;
using Syteto.SQLTester;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.DataModel.CheckTypes;

namespace Syteto.SQLTester.UI.TestCaseDetailsParts.ConditionForms
{
    public partial class ConditionForm_ColumnValue : UserControl
    {
        #region Constructors...
        
        public ConditionForm_ColumnValue(ConditionEvaluationElement_ check)
        {
            DataContext = check;
            InitializeComponent();
        }
        
        #endregion // Constructors...
        #region Properties...
        
        public ConditionEvaluationElement_ DC
        {
            get { return DataContext as ConditionEvaluationElement_; }
        }
        
        #endregion // Properties...
    }
}
