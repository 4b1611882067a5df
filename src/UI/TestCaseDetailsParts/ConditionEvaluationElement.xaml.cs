/*
 * Shows the answer form for one check. Whenever the DataContext changes, CreateConditionForm
 * replaces the panel's child with a form chosen by the check's type and passes the
 * ConditionEvaluationElement_ to that form.
 */
using System.Windows;
using System.Windows.Controls;
using Syteto.SQLTester.Support;
using Syteto.SQLTester.UI.TestCaseDetailsParts.ConditionForms;
using Syteto.SQLTester.DataModel;

namespace Syteto.SQLTester.UI.TestCaseDetailsParts
{
    /// <summary>
    /// Interaction logic for ConditionEvaluationElement.xaml
    /// </summary>
    public partial class ConditionEvaluationElement : UserControl
    {
        public ConditionEvaluationElement()
        {
            InitializeComponent();
        }
        public ConditionEvaluationElement_ DC
        {
            get { return this.DataContext as ConditionEvaluationElement_; }
        }

        /// <summary>
        /// If the DataContext is not a ConditionEvaluationElement_, DC is null and the current
        /// child stays in place. Check types other than row count and column value show only the
        /// check's question text.
        /// </summary>
        private void CreateConditionForm()
        {
            var dc = DC;
            if (dc != null)
            {
                switch (dc.Check.CheckType)
                {
                    case CheckConditionType.NumberOfRows:
                        panConditionForm.Child = new ConditionForm_NumberOfRows(dc);
                        break;
                    case CheckConditionType.ColumnValue:
                        panConditionForm.Child = new ConditionForm_ColumnValue(dc);
                        break;
                    default:
                        panConditionForm.Child = new TextBlock { Text = dc.Check.QuestionText };
                        break;
                }
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CreateConditionForm();
        }
    }
}
