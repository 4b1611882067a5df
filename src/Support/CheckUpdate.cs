/*
 * Runs a one-time update check on a background thread. CheckForVersionUpdate starts a single
 * worker under a lock. DoTheCheck posts the product ID, the running assembly version, the
 * installation key and the license key to the update service. CheckResponseReceived parses the
 * JSON reply, stores NewerVersion and IsNewerVersionAvailable, then raises OnCheckCompleted.
 * IsVersionNewer compares dotted version strings term by term, and a failed request leaves every
 * public result as it was.
 */
using System;
using System.Windows;
using Syteto.SQLTester.Support.Comm;
using System.Reflection;
using Syteto.SQLTester.UI;

namespace Syteto.SQLTester.Support
{
    class CheckUpdate
    {
        private const string RequestURL = "https://vendor.example/WSupport/CheckUpdate.rq";

        private static int ProductID = 2;

        public static string ProductPageURL = "http://vendor.example/Product~SqlTester";

        public static void CheckForVersionUpdate()
        {
            lock (locker)
            {
                // workingThread is never reset, so only the first call starts a check. Later calls
                // return without doing anything, even after that check has finished or failed.
                if (workingThread == null)
                {
                    workingThread = new System.Threading.Thread(DoTheCheck);
                    // As a background thread, the check does not keep the process alive when the
                    // application exits.
                    workingThread.IsBackground = true;
                    workingThread.Start();
                }
            }
        }

        static readonly object locker = new object();

        static System.Threading.Thread workingThread;

        /// <summary>
        /// Will be null if failed to check.
        /// </summary>
        public static bool? IsNewerVersionAvailable;

        public static string NewerVersion;

        /// <summary>
        /// Can be null if everything remains OK.
        /// </summary>
        public static EventHandler<EventArgs> OnCheckCompleted = null;
        
        static void DoTheCheck()
        {
                string installationKey = License.InstallationKey;
                string licenseKeyHash = License.LicenseKey;

                string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                string Params = string.Format("productID={0}&version={1}&installationKey={2}&licenceKeyHash={3}",
                    ProductID, version, installationKey, licenseKeyHash);

                // The SQLTESTER_UPDATE_URL setting, when set, points the check at another service.
                string url = Environment.GetEnvironmentVariable("SQLTESTER_UPDATE_URL");
                // An unset or empty variable falls back to RequestURL. The reply goes to
                // CheckResponseReceived and any failure goes to CheckErrorReceived.
                HTTP.POST(string.IsNullOrEmpty(url) ? RequestURL : url, Params, null, CheckResponseReceived, CheckErrorReceived);
        }

        static void CheckResponseReceived(HTTPResponse response)
        {
            JSONObject json = new JSONObject(response.ResponseText);

            JSONObject latest = json["LatestVersion"];
            // If the reply lacks LatestVersion or its Version string, nothing is stored, no event
            // is raised, and IsNewerVersionAvailable stays null.
            if (latest != null)
            {
                string newestVersion = latest["Version"].Str;
                if (newestVersion != null)
                {
                    string thisVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    
                    // The reported version is stored even when it is not newer than the running
                    // one.
                    NewerVersion = newestVersion;

                    bool isNewerVersion = IsVersionNewer(newestVersion, thisVersion);

                    IsNewerVersionAvailable = isNewerVersion;

                    if (OnCheckCompleted != null)
                    {
                        // Sender and args are both null, so subscribers read the static
                        // NewerVersion and IsNewerVersionAvailable fields.
                        OnCheckCompleted(null, null);
                    }
                }
            }
 
        }

        /// <summary>
        /// Failures are ignored, so IsNewerVersionAvailable stays null and OnCheckCompleted is not
        /// raised.
        /// </summary>
        static void CheckErrorReceived(HTTPFailure failure)
        {
        }

        /// <summary>
        /// Returns true if a is later version than b, false otherwise. 
        /// Versions can have different number of terms. 
        /// If any is empty (null or empty string) - always false returned.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
		public static bool IsVersionNewer(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            {
                return false;
            }
            string[] termsA = a.Split('.');
            string[] termsB = b.Split('.');
            // The loop runs to the longer term count and treats a missing term as "0". For
            // example, "1.2" against "1.2.0" compares equal and returns false.
            for (int i = 0; i < termsA.Length || i < termsB.Length; i++)
            {
                string termA = (i < termsA.Length ? termsA[i] : "0").ToLowerInvariant().Trim();
                string termB = (i < termsB.Length ? termsB[i] : "0").ToLowerInvariant().Trim();
                // Now pad them so that will make is sensible string comparison.
                termA = termA.PadLeft(10, '0');
                // Zero-padding to ten characters makes string order follow numeric order for digit
                // terms. For example, "10" becomes "0000000010" and "9" becomes "0000000009", so
                // 10 ranks above 9.
                termB = termB.PadLeft(10, '0');

                int compareResult = String.Compare(termA, termB);
                if (compareResult > 0)
                {
                    return true;
                }
                else if (compareResult < 0)
                {
                    // If a is earlier.
                    return false;
                }
            }
            
            // All terms are equal, so a is not newer.
            return false;
        }
 
    }
}
