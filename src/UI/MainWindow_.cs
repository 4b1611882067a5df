using System;

namespace Syteto.SQLTester.UI
{
    /// <summary>
    /// Controller of the main window: its title names the plan's file and shows whether it has
    /// unsaved changes.
    /// </summary>
    public class MainWindow_ : UIControllerBase
    {
        public string Title
        {
            get
            {
                return String.Format("{0}{1} - SQL Tester", App.TestPlan.FileName, App.TestPlan.IsDirty ? " (changed)" : String.Empty);
            }
        }

        public void TestPlanChanged()
        {
            NotifyPropertyChange("Title");
        }
    }
}
