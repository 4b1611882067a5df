/*
 * Code-behind for the WPF row that shows one test case in the test run view, reusing the
 * TestCaseItem_ data type from the test plan parts. Its only behaviour is to expand and collapse
 * the row. Clicking the expand image toggles the expansion panel between visible and collapsed and
 * swaps the icon to match.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.CodeDom.Compiler;
using Syteto.SQLTester.UI.TestPlanParts;
using Microsoft.Win32;

namespace Syteto.SQLTester.UI.TestRunParts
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
        /// Casts DataContext to TestCaseItem_ and yields null when the context is missing or of
        /// another type.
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
            // Visibility.Hidden counts as expanded here, so the next click collapses the panel and
            // shows the plus icon.
            if (panExpansion.Visibility == Visibility.Collapsed)
            {
                panExpansion.Visibility = Visibility.Visible;
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/SQLTester;component/Resources/Buttons/minus.png");
                image.EndInit();
                imgExpand.Source = image;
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


    }
}
