using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Data.SqlClient;

using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.UI.TestPlanParts;
using Syteto.SQLTester.Utility;

namespace Syteto.SQLTester
{
  public partial class App : Application
  {
    public static EventHandler<EventArgs> OnTestPlanChanged;

    // ----- property -----
    public static UserPreferences UserPreferences { get; private set; }

    public static SqlConnection DbConnection { get; private set; }
    public static string UserName { get; private set; }
    public static string DBServer { get; private set; }
    public static string DBName { get; private set; }
    public static Database Database { get; private set; }
    public static TestPlan TestPlan { get; private set; }
    internal static Support.License License { get; private set; }

    /// <summary>
    /// Runs before the login window named in StartupUri is created, so preferences and licence are
    /// ready for it.
    /// </summary>
    private void Application_Startup(object sender, StartupEventArgs e)
    {
      // The per-user folder holds the preferences, installation key and licence files.
      System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Syteto"));
      UserPreferences = new UserPreferences();
      License = new Support.License();
      if (UserPreferences.CheckForUpdates)
        Support.CheckUpdate.CheckForVersionUpdate();
    }

    // start a session
    public static void StartSession(string userName, string dbServer, string dbName)
    {
      // assign user name
      UserName = userName;
      DBServer = dbServer;
      DBName = dbName;

      // prepare database model
      Database = new Database();
      TestPlan = new TestPlan();
      TestPlan.OnChanged += TestPlanChanged;
    }

    // connect to database
    public static SqlConnection ConnectToDatabase(string connectionString)
    {
      var conn = new SqlConnection(connectionString);
      // Open throws on failure, so DbConnection is only set for a connection that opened.
      if (conn != null)
        conn.Open();
      DbConnection = conn;
      return conn;
    }

    // ----- private method -----    
    private void Application_Exit(object sender, ExitEventArgs e)
    {
      // close connection to database
      if (DbConnection != null)
      {
        try
        {
          DbConnection.Close();
          DbConnection.Dispose();
          DbConnection = null;
        }
        catch { }
      }
    }

    // on-test-plan-changed event handler
    static void TestPlanChanged(object sender, EventArgs e)
    {
      // Copied to a local so a handler removed between the check and the call is not invoked.
      // EventArgs are passed as null.
      var d = OnTestPlanChanged;
      if (d != null)
        d(sender, null);
    }

    // ----- public method -----
    public static void NewTestPlan()
    {
      TestCaseItem_.SelectedItem = null; // as TestPlan can be changed

      // Unsubscribing from the old plan stops it forwarding changes after it is replaced.
      // StartSession must have run first, or TestPlan is null here.
      TestPlan.OnChanged -= TestPlanChanged; // avoid memory leak, temporarily
      TestPlan = new TestPlan(); // drops the old one
      TestPlan.OnChanged += TestPlanChanged;
      // Listeners are told with a null sender so views bound to the old plan refresh to the new
      // object.
      TestPlanChanged(null, null); // fake call, as we are changed the object
    }

    public static void LoadTestPlan(string filePathName)
    {
      TestCaseItem_.SelectedItem = null; // as TestPlan can be changed

      // Loading goes into a separate object, so if Load throws, App.TestPlan still refers to the
      // previous plan.
      var testPlan = new TestPlan();
      testPlan.Load(filePathName);
      TestPlan.OnChanged -= TestPlanChanged; // avoid memory leak, temporarily
      TestPlan = testPlan; // drops the old one
      TestPlan.OnChanged += TestPlanChanged;
      TestPlanChanged(null, null); // fake call, as we are changed the object
    }

    // run time variables (not saved)
    public static bool IsTestRunning { get { return isTestRunning; } }
    static bool isTestRunning = false;

    public static void TestStarted()
    {
      // The flag is set before the event fires, so handlers already see the new state.
      isTestRunning = true;
      EventHub.FireEvent(null, "TestStart");
    }

    public static void TestEnded()
    {
      isTestRunning = false;
      EventHub.FireEvent(null, "TestEnd");
    }
  }
}
