/*
 * Supplies the main window's bottom bar with user, machine and database captions plus new-version
 * and unlicensed-installation banners. The constructor subscribes to the static update-check and
 * license events, and each handler re-raises only the one visibility property it affects.
 */
using System;
using Syteto.SQLTester.Support;
using System.Windows;

namespace Syteto.SQLTester.UI.MainWindowParts
{
    public class BottomBar_ : UIControllerBase
    {
        public BottomBar_()
        {
            Support.CheckUpdate.OnCheckCompleted += UpdateCheckCompleted;
            Support.License.OnLicenseUpdated += LicenseUpdated;
        }

        public string UserLoginAndMachine
        {
            get
            {
                return string.Format("{0} @ {1}", App.UserName, System.Environment.MachineName);
            }
        }

        public string DatabaseServerAndName
        {
            get
            {
                // Name comes before server, e.g. server "srv1" and database "Sales" give "Sales @
                // srv1".
                return string.Format("{1} @ {0}", App.DBServer, App.DBName);
            }
        }

        public Visibility NewVersionNotificationVisibility
        {
            get
            {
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

        //-------------------

        public Visibility UnlicensedInstallationNotificationVisibility
        {
            get
            {
                // Visible only when the installation is neither licensed nor in its trial period.
                if (!Support.License.IsLicensed && !Support.License.IsInTrialPeriod)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        void LicenseUpdated(object sender, EventArgs e)
        {
            this.NotifyPropertyChange("UnlicensedInstallationNotificationVisibility");
        }

        //-----------------------

        public void Refresh()
        {
            // These two captions read App state that raises no notification here, so they update
            // only when Refresh is called.
            this.NotifyPropertyChange("UserLoginAndMachine,DatabaseServerAndName");
        }
    }
}
