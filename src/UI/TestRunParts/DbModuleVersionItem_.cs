/*
 * Holds a DBModule name and a Version string, both set only by the constructor and not settable
 * from outside.
 */
using System;
using System.Windows;

namespace Syteto.SQLTester.UI.TestRunParts
{
    public class DbModuleVersionItem_ : UIControllerBase
    {
        public string DBModule { get; private set; }

        public string Version { get; private set; }

        public DbModuleVersionItem_(string module, string version)
        {
            DBModule = module;
            Version = version;
        }
    }
}
