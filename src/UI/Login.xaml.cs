/*
 * Code-behind for the login window. The constructor stores the window in the static Instance and
 * shows the saved update preference. The login button hands the typed password to the Login_
 * DataContext and then calls its Login. Clicking the label toggles the preference and saves it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using Microsoft.Win32;
using Syteto.SQLTester.Support;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Navigation;

namespace Syteto.SQLTester.UI
{
    public partial class Login : Window
    {
        public static Login Instance;
        public Login()
        {
            Instance = this;
            InitializeComponent();
            chkAutoupdates.IsChecked = App.UserPreferences.CheckForUpdates;
        }
        public Login_ DC
        {
            get { return this.DataContext as Login_; }
        }

        private void btLogin_Click(object sender, RoutedEventArgs e) 
        {
            // The password is copied by hand because a PasswordBox does not offer its Password for
            // binding.
            DC.DatabasePassword = txtDatabasePassword.Password;
            DC.Login();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void lblAutoupdates_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A null IsChecked stays null when negated, and the comparison below then treats it as
            // off.
            chkAutoupdates.IsChecked = !chkAutoupdates.IsChecked;
            App.UserPreferences.CheckForUpdates = chkAutoupdates.IsChecked == true;
            App.UserPreferences.Save();
            if (chkAutoupdates.IsChecked == true)
            {
                // The update check runs only when the preference is switched on, not when it is
                // switched off.
                CheckUpdate.CheckForVersionUpdate();
            }
        }
    }
}
