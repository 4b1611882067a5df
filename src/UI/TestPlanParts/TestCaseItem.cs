/*
 * Code-behind for the WPF row that shows one test case in the test plan view. The row's
 * DataContext is expected to be a TestCaseItem_, which DC exposes. The row does three things:
 * clicking the expand image shows or hides the expansion panel, clicking the name marks the bound
 * item as selected, and double-clicking selects the item and then asks the main window's single
 * instance to edit the selected test case.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Syteto.SQLTester.UI.TestPlanParts
{
    /// <summary>
    /// Interaction logic for TestCaseItem.xaml
    /// </summary>
    public partial class TestCaseItem : UserControl
    {
        public TestCaseItem()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Yields null when DataContext is unset or is not a TestCaseItem_.
        /// </summary>
        public TestCaseItem_ DC
        {
            get
            {
                return this.DataContext as TestCaseItem_;
            }
        }


        private void imgExpand_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The icon is rebuilt from a pack resource URI on each click, showing minus while
            // expanded and plus while collapsed.
            if (panExpansion.Visibility == Visibility.Collapsed)
            {
                panExpansion.Visibility = Visibility.Visible;
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource=new Uri("pack://application:,,,/SQLTester;component/Resources/Buttons/minus.png");
                image.EndInit();
                imgExpand.Source=image;
            }
            else
            {
                panExpansion.Visibility = Visibility.Collapsed;
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/SQLTester;component/Resources/Buttons/plus.png");
                image.EndInit();
                imgExpand.Source = image;
            }

        }


        private void txtName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DC != null)
                DC.SetSelected();
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Selection runs before EditSelectedTestCase, so the edit acts on this row's item.
            DC.SetSelected();
            MainWindow.Instance.EditSelectedTestCase();
        }


    }
}
