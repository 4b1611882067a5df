/*
 * Code-behind for the main menu: each button's click handler forwards straight to the matching
 * operation on the MainWindow.Instance singleton, so the menu holds no editing state of its own.
 * Each save action is split into a void event handler and a bool overload that returns whether
 * saving succeeded, and the click paths discard that result. Selecting the File or Design tab also
 * switches the main window into design mode.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syteto.SQLTester.UI.MainWindowParts.Menu
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : UserControl
    {
        public MainMenu()
        {
            // Set before InitializeComponent so the XAML bindings find this object when they are
            // first evaluated.
            DataContext = new MainMenu_();
            InitializeComponent();
        }

        /// <summary>
        /// Null if the DataContext is later replaced by an object of another type.
        /// </summary>
        public MainMenu_ DC { get { return DataContext as MainMenu_; } }


        private void btFileNew_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.NewTestCaseFile();
        }

        private void btFileSave_Click(object sender, RoutedEventArgs e)
        {
            btFileSave_Click();
        }

        private bool btFileSave_Click()
        {
            return MainWindow.Instance.SaveTestCaseFile();
        }

        private void btFileSaveAs_Click(object sender, RoutedEventArgs e)
        {
            btFileSaveAs_Click();
        }

        private bool btFileSaveAs_Click()
        {
            return MainWindow.Instance.SaveAsTestCaseFile();
        }

        private void btFileOpen_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.OpenTestCaseFile();
        }


        private void btDesignAddNew_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.AddNewTestCase();
        }

        private void btDesignEdit_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.EditSelectedTestCase();
        }

        private void btDesignDelete_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.DeleteSelectedTestCase();
        }


        private void btTestRun_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.RunTest();
        }

        private void btTestXml_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ExportTestReportToXML();
        }

        private void btTestPdf_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance.ExportTestReportToPDF();
        }

        private void Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tab = Tabs.SelectedItem as TabItem;
            // Any other tab does nothing here, so leaving the File or Design tab does not itself
            // change the window's mode.
            if (tab == tabFile || tab == tabDesign)
            {
                MainWindow.Instance.SwitchToDesignMode();
            }
        }
    }
}
