/*
 * Backs the login window: it holds the typed connection settings, seeds server and database from
 * saved preferences, validates and connects in Login, then saves preferences and swaps to the main
 * window. Setters raise change notifications by property name so bound controls refresh. It also
 * listens to the static update-check event until a successful login unsubscribes it, so the
 * new-version banner can appear while the window is open.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows;
using Syteto.SQLTester.DataModel;

namespace Syteto.SQLTester.UI
{
    public class Login_:UIControllerBase
    {
        string userLoginName = null;
        string dbServer = null;
        string dbName = null;
        bool isWindowsAuthentication = true;
        string dbLogin = null;
        string dbPassword = null;

        /// <summary>
        /// Preferences may be null here, in which case server and database start empty.
        /// </summary>
        public Login_()
        {
            //Initialize
            this.userLoginName = Environment.UserName;

            if (this.Preferences != null)
            {
                this.dbServer = this.Preferences.DBServer.SelectedItem;
                this.dbName = this.Preferences.DBName.SelectedItem;
            }

            // The handler stays attached to the static event, which keeps this instance reachable
            // until Login removes it.
            Support.CheckUpdate.OnCheckCompleted += UpdateCheckCompleted;
        }

        //-----------------

        public string Title
        {
            get
            {
                // Shows the four-part version of the running assembly.
                return string.Format("Please login - SQL Tester version {0}", 
                    Assembly.GetExecutingAssembly().GetName().Version);
            }
        }

        public UserPreferences Preferences { get { return App.UserPreferences; } }

        public string UserLoginName
        {
            get { return this.userLoginName; }
            set { this.userLoginName = value; NotifyPropertyChange("UserLoginName"); }
        }

        public string ComputerName { get { return Environment.MachineName; } }

        public string DatabaseServerName
        {
            get { return this.dbServer; }
            set { this.dbServer = value; NotifyPropertyChange("DatabaseServerName"); }
        }

        public string DatabaseName
        {
            get { return this.dbName; }
            set { this.dbName = value; NotifyPropertyChange("DatabaseName"); }
        }

        public bool IsWindowsAuthentication
        {
            get { return this.isWindowsAuthentication; }
            set
            {
                // Only a real change notifies; the string also names SQLLoginVisibility, since
                // that property is computed from this flag.
                if (this.isWindowsAuthentication != value)
                {
                    this.isWindowsAuthentication = value;
                    this.NotifyPropertyChange("IsWindowsAuthentication,SQLLoginVisibility");
                }
            }
        }

        public string DatabaseLogin
        {
            get { return this.dbLogin; }
            set { this.dbLogin = value; NotifyPropertyChange("DatabaseLogin"); }
        }

        public string DatabasePassword
        {
            get { return this.dbPassword; }
            set { this.dbPassword = value; NotifyPropertyChange("DatabasePassword"); }
        }

        public Visibility SQLLoginVisibility
        {
            get
            {
                // The SQL login and password fields show only when Windows authentication is off.
                if (!IsWindowsAuthentication)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public string SqlConnectionString
        {
            get
            {
                // The builder quotes each value, so a ';', '=' or quote in it stays part of that value.
                var builder = new SqlConnectionStringBuilder { DataSource = dbServer ?? "", InitialCatalog = dbName ?? "", ConnectTimeout = 6000 };
                // Integrated security leaves UserID and Password unset; otherwise both come from
                // the fields, with null turned into an empty string like server and database
                // above. ConnectTimeout is in seconds.
                if (isWindowsAuthentication)
                    builder.IntegratedSecurity = true;
                else
                {
                    builder.UserID = dbLogin ?? "";
                    builder.Password = dbPassword ?? "";
                }

                return builder.ConnectionString;
            }
        }

        //------------------

        public void Login()
        {
            // Checks run in the order server, database, user name; the first empty one sets
            // ErrorMessageText and stops, so only one message shows at a time.
            if (string.IsNullOrEmpty(this.dbServer))
            {
                this.ErrorMessageText = "Please specify the name or address of Database Server";
                return;
            }
            if (string.IsNullOrEmpty(this.dbName))
            {
                this.ErrorMessageText = "Please specify the name of the database";
                return;
            }
            if (string.IsNullOrEmpty(this.userLoginName))
            {
                this.ErrorMessageText = "Please specify your name.";
                return;
            }

            string connectionString = this.SqlConnectionString;

            try
            {
                // A connection failure ends here, before any session starts or preferences are
                // saved.
                App.ConnectToDatabase(connectionString);
            }
            catch (Exception ex)
            {
                this.ErrorMessageText = string.Format("Failed to connect to database!\nError: {0}", ex.Message);
                    return;
            }

            try
            {
                // IsModulesVersionTablePresent is read inside this try, so any exception from it
                // is reported with the permissions message rather than the plain connection one.
                App.StartSession(this.userLoginName, this.dbServer, this.dbName);

                //Check if version table present...
                var isPresent = App.Database.IsModulesVersionTablePresent;
            }
            catch (Exception ex)
            {
                this.ErrorMessageText = string.Format("Failed to connect to database!\nMay be credentials you use don't have sufficient security permissions in targeted database?\nError: {0}", ex.Message);
                return;
            }

            //Save Preferences
            this.Preferences.DBServer.SelectedItem = this.dbServer;
            this.Preferences.DBName.SelectedItem = this.dbName;
            // Only the login name is stored with server and database; the password is not written
            // to preferences. Save runs once all three are set.
            this.Preferences.DBLogin.SelectedItem = this.dbLogin;
            this.Preferences.Save();

            //Show MainWindow
            MainWindow main = new MainWindow();
            main.ShowActivated = true;
            main.Show();
            // The handler is removed before the login window closes so the static event no longer
            // calls this instance.
            Support.CheckUpdate.OnCheckCompleted -= UpdateCheckCompleted;
            Syteto.SQLTester.UI.Login.Instance.Close();
        }

        public Visibility NewVersionNotificationVisibility
        {
            get
            {
                // Anything but true hides the banner; UpdateCheckCompleted re-raises this property
                // when the check finishes.
                if (Support.CheckUpdate.IsNewerVersionAvailable == true)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public string DownloadPageURL
        {
            get
            {
                return Support.CheckUpdate.ProductPageURL;
            }
        }

        void UpdateCheckCompleted(object caller, EventArgs e)
        {
            this.NotifyPropertyChange("NewVersionNotificationVisibility");
        }
    }
}
