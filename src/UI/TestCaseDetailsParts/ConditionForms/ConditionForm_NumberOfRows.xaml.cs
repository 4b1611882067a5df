/*
 * Form bound directly to the given ConditionEvaluationElement_. DataContext is set before
 * InitializeComponent so the markup's bindings resolve against it, and DC returns it typed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SQLTester.UI.TestCaseDetailsParts.ConditionForms
{
    /// <summary>
    /// Interaction logic for ConditionForm_NumberOfRows.xaml
    /// </summary>
    public partial class ConditionForm_NumberOfRows : UserControl
    {
        public ConditionForm_NumberOfRows(ConditionEvaluationElement_ check)
        {
            DataContext = check;
            InitializeComponent();
        }

        public ConditionEvaluationElement_ DC
        {
            get { return DataContext as ConditionEvaluationElement_; }
        }
    }
}
