/*
 * Works out whether the application is licensed or still in its trial window, and keeps the
 * results in static properties. Building a License runs three steps in order: read or create a
 * per-installation identifier under the user's application-data folder, read the saved license key
 * and validate it, then measure the trial days only if no valid key was found. A key is valid when
 * it decrypts with an RSA key stored as an embedded resource into JSON whose Key matches the
 * installation identifier and whose Features array holds a required name. InstallTheKey validates
 * a new key, saves it, updates state and raises OnLicenseUpdated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Syteto.SQLTester.Support.Comm;
using System.Security.Cryptography;
using System.Text;

namespace Syteto.SQLTester.Support
{
    internal class License
    {
        /// <summary>
        /// A day count equal to this value still counts as inside the trial.
        /// </summary>
        private static int TrialPeriodDays = 90;
        /// <summary>
        /// Relative to the roaming application-data folder, next to the installation identifier
        /// file.
        /// </summary>
        private static string licenseKeyFileName = @"Syteto\SqlTester.lic";

        /// <summary>
        /// IsTheKeyValid compares against this value, so it must be loaded before any key is
        /// checked; it stays null if reading and creating both fail.
        /// </summary>
        public static string InstallationKey
        {
            get;
            private set;
        }

        public static string LicenseKey
        {
            get;
            private set;
        }

        public static bool IsLicensed
        {
            get;
            private set;
        }

        /// <summary>
        /// Only CheckTrialPeriod sets this, and it returns early when licensed, so the value then
        /// stays false.
        /// </summary>
        public static bool IsInTrialPeriod
        {
            get;
            private set;
        }

        /// <summary>
        /// Raised with a null sender and null args, only after a key has been written successfully.
        /// </summary>
        public static EventHandler<EventArgs> OnLicenseUpdated;




        /// <summary>
        /// Order matters: validation needs InstallationKey, and the trial check is skipped once
        /// IsLicensed is true.
        /// </summary>
        public License()
        {
            LoadInstallationKey();
            LoadLicenseFile();
            CheckTrialPeriod();
        }

        private static void LoadLicenseFile()
        {
            string licensefile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), licenseKeyFileName);
            // Read errors are swallowed, so an unreadable file behaves like a missing one and the
            // key below is judged invalid.
            try
            {
                if (File.Exists(licensefile))
                {
                    using (StreamReader sw = File.OpenText(licensefile))
                    {
                        LicenseKey = sw.ReadToEnd();
                    }
                }
            }
            catch (Exception) { }

            IsLicensed = IsTheKeyValid(LicenseKey);
        }

        public static bool IsTheKeyValid(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            // Trimming drops surrounding whitespace, such as a trailing newline from the file.
            key = key.Trim();
            string decryptedKey = null;

            // Bad Base64, the wrong RSA key or any other decryption failure counts as an invalid
            // key rather than an error.
            try
            {
                decryptedKey = Decrypt(key);
            }
            catch (Exception)
            {
                decryptedKey = null;
            }

            if (decryptedKey == null)
                return false;

            // The decrypted text is a bare member list, so braces are added to form an object,
            // e.g. "Key":"a","Features":["X"] becomes {"Key":"a","Features":["X"]}.
            JSONObject obj = new JSONObject("{" + decryptedKey + "}");
            string really = obj["Key"].Str;
            // Case-insensitive, and a null InstallationKey never matches.
            if (really == null || !string.Equals(InstallationKey, really, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            JSONObject features = obj["Features"];
            if (features == null || features.ValueType != JSONObject.JSONValueType.ARRAY)
            {
                return false;
            }

            IList<object> objList = features.GetList();
            List<string> featureList = new List<string>();
            foreach (object o in objList)
            {
                var str = o.ToString();
                if (!string.IsNullOrEmpty(str))
                {
                    // Items may keep their JSON quotes, so one leading and one trailing quote are
                    // stripped, e.g. "X" in quotes becomes X.
                    if (str.StartsWith("\""))
                        str = str.Substring(1);
                    if (str.EndsWith("\""))
                        str = str.Substring(0, str.Length - 1);

                    featureList.Add(str);
                }
            }

            // Exact, case-sensitive match on the feature name.
            return featureList.Contains("SqlTester");
        }

        public static void InstallTheKey(string key)
        {
            // Validation runs before any disk write, so a rejected key leaves both the file and
            // the state unchanged.
            if (!IsTheKeyValid(key))
                throw new Exception("Specified text is not the valid license key for this installation!");
            if (string.IsNullOrEmpty(key))
                return;
            key = key.Trim();

            string licensefile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), licenseKeyFileName);
            try
            {
                if (!File.Exists(licensefile))
                    File.Delete(licensefile);
                using (StreamWriter sw = File.CreateText(licensefile))
                {
                    sw.Write(key);
                }
            }
            catch (Exception ex)
            {
                // Any write failure is rethrown as an IOException naming the file path.
                throw new IOException(
                    string.Format("Failed to install license key! Could not write to file \"{0}\". Error:{1}",
                    licensefile, ex.Message));
            }

            // State changes only after the file write succeeds.
            LicenseKey = key;
            IsLicensed = true;

            if (OnLicenseUpdated != null)
                OnLicenseUpdated(null, null);
        }

        /// <summary>
        /// The identifier file's creation time serves as the first-run time, with the assembly's
        /// last write time as the fallback. Days are truncated: 90.9 days gives 90, still in trial;
        /// 91.2 gives 91, expired.
        /// </summary>
        private static void CheckTrialPeriod()
        {
            if (IsLicensed)
                return;

            string fname = InstallationKeyFileName;
            int daysUsed;
            if (File.Exists(fname))
            {
                FileInfo fi = new FileInfo(fname);
                daysUsed = (int)(DateTime.Now - fi.CreationTime).TotalDays;
            }
            else
            {
                fname = Assembly.GetExecutingAssembly().Location;
                FileInfo fi = new FileInfo(fname);
                daysUsed = (int)(DateTime.Now - fi.LastWriteTime).TotalDays;
            }

            IsInTrialPeriod = (daysUsed <= TrialPeriodDays);
        }

        private static string InstallationKeyFileName
        {
            get
            {
                string inum = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Syteto\SqlTester.key");
                return inum;
            }
        }

        /// <summary>
        /// Reusing a saved identifier keeps an installed key valid across runs; otherwise an MD5 of
        /// a new GUID is made and saved. All errors are swallowed.
        /// </summary>
        public static void LoadInstallationKey()
        {
            string inum = InstallationKeyFileName;
            try
            {
                if (File.Exists(inum))
                {
                    using (StreamReader sw = File.OpenText(inum))
                    {
                        InstallationKey = sw.ReadToEnd();
                        // Returning inside the using block still disposes the reader.
                        return;
                    }
                }

                InstallationKey = Codec.MD5(Guid.NewGuid().ToString());
                using (StreamWriter sw = File.CreateText(inum))
                {
                    sw.Write(InstallationKey);
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Reads RSA key parameters as XML from an embedded resource, decodes the Base64 text and
        /// decrypts with PKCS#1 v1.5 padding (false means not OAEP). Exceptions reach the caller;
        /// IsTheKeyValid treats them as an invalid key.
        /// </summary>
        public static string Decrypt(string encryptedText)
        {
            String resourceName = "Syteto.SQLTester.Properties.Abraquadabra.txt";
            Assembly assembly = Assembly.GetExecutingAssembly();
            string privateKey;
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                byte[] privateKeyBytes = new byte[stream.Length];
                stream.Read(privateKeyBytes, 0, (int)stream.Length);
                privateKey = Encoding.UTF8.GetString(privateKeyBytes);
            }
            var privateKeyObject = new RSACryptoServiceProvider();
            privateKeyObject.FromXmlString(privateKey);
            var cipherTextBytes = Convert.FromBase64String(encryptedText);
            var plainTextBytes = privateKeyObject.Decrypt(cipherTextBytes, false);
            var plainTextResult = Encoding.UTF8.GetString(plainTextBytes);
            return plainTextResult;
        }
    }
}
