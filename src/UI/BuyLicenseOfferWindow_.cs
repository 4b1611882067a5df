/*
 * View model for the unlicensed-installation dialog. It exposes a title carrying the running
 * version, the installation key, and message colours that switch on License.IsLicensed. TestTheKey
 * validates and installs a typed key, sets ErrorMessageText, and asks bindings to re-read both
 * colours.
 */
using System;
using System.ComponentModel;
using Syteto.SQLTester.Support;

namespace Syteto.SQLTester.UI
{
    public class BuyLicenseOfferWindow_ : UIControllerBase
    {
        public string Title
        {
            get { return string.Format("Unlicensed Installation of SQL Tester version {0}", 
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version); }
        }

        public string InstallationKey
        {
            get { return Support.License.InstallationKey; }
        }

        public string ErrorMessageBackgroudColor
        {
            get
            {
                // These colours read License.IsLicensed on each get, so bound views only change
                // when notified, as TestTheKey does after each attempt.
                if (Support.License.IsLicensed)
                    return "#80EEFFEE";
                else
                    return "#FFFFFF00";
            }
        }

        public string ErrorMessageTextColor
        {
            get
            {
                if (Support.License.IsLicensed)
                    return "#FF008000";
                else
                    return "#FFFF0000";
            }
        }

        /// <summary>
        /// Returns true only when the key passes IsTheKeyValid and InstallTheKey does not throw.
        /// Otherwise the reason is shown in ErrorMessageText.
        /// </summary>
        public bool TestTheKey(string key)
        {
            if (Support.License.IsTheKeyValid(key))
            {
                try
                {
                    Support.License.InstallTheKey(key);
                    this.ErrorMessageText = "Thank you! New license key has been successully installed. You might need to re-start this application to ensure all functionality is at full.";
                    // Both colour properties are named in one comma-separated string so the
                    // message area switches to the licensed colours.
                    NotifyPropertyChange("ErrorMessageBackgroudColor,ErrorMessageTextColor");
                    return true;
                }
                catch (Exception err)
                {
                    // The installer's exception message is shown as is, and the method falls
                    // through to return false.
                    this.ErrorMessageText = err.Message;
                    NotifyPropertyChange("ErrorMessageBackgroudColor,ErrorMessageTextColor");
                }
            }
            else
            {
                this.ErrorMessageText = "This is not valid license key for this instance. Please make sure you are copying the correct portion of the text supplied to you as the license key.";
                NotifyPropertyChange("ErrorMessageBackgroudColor,ErrorMessageTextColor");
            }
            return false;
        }
    }
}
