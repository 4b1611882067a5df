/*
 * Code-behind for a window that offers a licence and accepts a licence key. It exposes the open
 * window through a static Instance, cleared when the window closes. A one-shot 500 ms timer
 * repeatedly reads the key box and tests it through the data context. The timer is restarted after
 * each check until a key passes. A passing key then locks the form and makes the main window apply
 * licensing changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syteto.SQLTester;
using Syteto.SQLTester.Support.Comm;



namespace Syteto.SQLTester.UI
{
    /// <summary>
    /// Interaction logic for BuyLicenseOfferWindow.xaml
    /// </summary>
    public partial class BuyLicenseOfferWindow : System.Windows.Window
    {
        #region Public properties...

        /// <summary>
        /// Set by the constructor and reset to null in Window_Closed, so it is non-null only while
        /// a window is open.
        /// </summary>
        public static BuyLicenseOfferWindow Instance { get; private set; }

        #endregion // Public properties...
        #region Private attributes...

        private System.Timers.Timer checkTimer;

        #endregion // Private attributes...
        #region Constructors...

        public BuyLicenseOfferWindow()
        {
            InitializeComponent();

            Instance = this;

            DataContext = new BuyLicenseOfferWindow_();

            // AutoReset is false, so the timer fires once per Start. The Elapsed handler restarts
            // it, and a later tick cannot overlap a check still in progress.
            checkTimer = new System.Timers.Timer(500);
            checkTimer.AutoReset = false;
            checkTimer.Elapsed += checkTimer_Elapsed;
            checkTimer.Start();
        }
        
        #endregion // Constructors...
        #region Properties...
        
        public BuyLicenseOfferWindow_ DC
        {
            get { return DataContext as BuyLicenseOfferWindow_; }
        }
        
        #endregion // Properties...
        #region Event processing...

        private void Window_Closed(object sender, EventArgs e)
        {
            Instance = null;
        }

        private void txtInstallationKey_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the installation key copies it to the clipboard and shows the matching
            // notice.
            Clipboard.SetText(txtInstallationKey.Text);
            lblInstallationKeyCopiedToClipboardMessage.Visibility = System.Windows.Visibility.Visible;
        }

        private void txtLicenseKey_GotFocus(object sender, RoutedEventArgs e)
        {
            // The clipboard is pasted only into an empty box, with line breaks removed, so an
            // existing entry is never overwritten.
            if (String.IsNullOrEmpty(txtLicenseKey.Text))
            {
                var licenseKey = Clipboard.GetText().Replace("\n", String.Empty).Replace("\r", String.Empty);
                txtLicenseKey.Text = licenseKey;
            }
        }

        private void btNoThanks_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btBuyNow_Click(object sender, RoutedEventArgs e)
        {
            // Opens the purchase page through the shell, with the installation key as a query
            // parameter.
            System.Diagnostics.Process.Start(
                new System.Diagnostics.ProcessStartInfo(
                    String.Format(
                        "http://shop.example/Product~SqlTester~BuyLicense?installationKey={0}"
                        ,DC.InstallationKey))
            );
            e.Handled = true;
        }
        
        private void checkTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed is raised on a worker thread, so the UI controls are read and changed
            // through the window's Dispatcher.
            Dispatcher.Invoke(new Action(() =>
            {
                string licenseKey = txtLicenseKey.Text.Replace("\n", String.Empty).Replace("\r", String.Empty);
                if (!string.IsNullOrEmpty(licenseKey))
                {
                    if (DC.TestTheKey(licenseKey))
                    {
                        btBuyNow.IsEnabled = false;
                        txtLicenseKey.IsEnabled = false;
                        btNoThanks.Content = "Close";
                        MainWindow.Instance.ApplyLicensingChanges();
                        // Returning here skips the restart below, which stops the polling once a
                        // key is accepted.
                        return;
                    }
                }
                checkTimer.Start();
            }));
        }

        #endregion // Event processing...
    }
}
