/*
 * Hosts one view at a time in panPage, switching between the test plan design view and the test
 * run view, disposing the outgoing view and firing "ModeSwitched" on each switch. New, open and
 * save commands share one rule: unsaved changes in App.TestPlan must be saved or discarded first,
 * and file errors are shown through DC.ErrorMessageText instead of being thrown. Adding, editing
 * and deleting test cases act on TestCaseItem_.SelectedItem and App.TestPlan, and adding and
 * editing need a licence or the trial period. Report export only works while the current view is a
 * TestRunView.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Diagnostics;

using Microsoft.Win32;

using Syteto.SQLTester.UI.MainWindowParts;
using Syteto.SQLTester.UI.TestPlanParts;
using Syteto.SQLTester.Utility;

namespace Syteto.SQLTester.UI
{
  public partial class MainWindow : Window
  {
    // ----- property -----
    public static MainWindow Instance { get; private set; }

    public MainWindow()
    {
      // Set before anything else because the other methods reach the window and its DC through the
      // static Instance.
      Instance = this;
      // DataContext is assigned before the XAML loads, so DC is not null when the window starts
      // up.
      DataContext = new MainWindow_();

      InitializeComponent();

      // Must come after InitializeComponent, because SwitchToView reads and writes panPage.
      SwitchToView(typeof(TestPlanView));

      // The static App event keeps a reference to this window, so plan replacements reach DC for
      // as long as the application runs.
      App.OnTestPlanChanged += TestPlanChanged;
    }

    /// <summary>
    /// Returns null if DataContext is ever set to something that is not a MainWindow_.
    /// </summary>
    public MainWindow_ DC { get { return DataContext as MainWindow_; } }

    // ----- public property -----
    public bool IsTestReportExportAvailable
    {
      get
      {
        // Checks panPage for null so the property can be read before the XAML has loaded. It
        // returns false whenever the current view is not a TestRunView.
        var tv = panPage != null ? panPage.Child as TestRunView : null;
        return tv != null && tv.DC.IsTestReportExportAvailable;
      }
    }

    // ----- public method -----
    public void TestPlanChanged(object sender, EventArgs e)
    {
      DC.TestPlanChanged();
    }

    // switch to desired view
    void SwitchToView(Type t)
    {
      // if current view is already of specified type - do nothing
      if (panPage.Child != null && panPage.Child.GetType() == t)
        return;

      // dispose current view
      var d = panPage.Child as IDisposable;
      // Views that implement IDisposable are disposed before they are replaced. Other views are
      // simply dropped.
      if (d != null)
        d.Dispose();

      // switch to specified view
      var newView = Activator.CreateInstance(t) as UIElement;
      // Activator needs a public parameterless constructor. A type that is not a UIElement leaves
      // panPage empty.
      panPage.Child = newView;

      // fire up shared event to let content know about mode switch
      EventHub.FireEvent(this, "ModeSwitched");
    }

    // switch to design mode (test plan)
    public void SwitchToDesignMode()
    {
      SwitchToView(typeof(TestPlanView));
    }

    // licensing has been reconfigured
    public void ApplyLicensingChanges()
    {
    }

    // check if it's OK to drop the data, as it has changed
    bool CheckCurrentFileSave()
    {
      // if data has been changed, ask to save first
      if (App.TestPlan.IsNeedToBeSaved)
      {
        // The prompt appears only when the plan has unsaved changes. Otherwise the caller may go
        // ahead at once.
        var e = MessageBox.Show("Currently opened Test Plan has been changed. Do you want your changes saved before we proceed?",
          "Saving changes confirmation", MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);

        // Yes continues only if the save succeeds, No continues without saving, and Cancel
        // (including closing the box) stops the caller.
        switch (e)
        {
          case MessageBoxResult.Yes:
            if (!SaveTestCaseFile())
              return false;
            break;
          case MessageBoxResult.Cancel:
            return false;
        }
      }
      return true;
    }

    // start a new file (drop current)
    public void NewTestCaseFile()
    {
      if (!CheckCurrentFileSave())
        return;

      // App.NewTestPlan clears the selection, replaces the plan and raises the plan-changed
      // notification.
      App.NewTestPlan();
    }

    // save test case. Return false if save has been cancelled or failed
    public bool SaveTestCaseFile()
    {
      // A plan that already has a file is saved in place. A new plan goes through the Save As
      // dialog.
      if (App.TestPlan.IsFileNameAssigned)
      {
        try
        {
          App.TestPlan.Save();
          Instance.DC.ErrorMessageText = null;
          return true;
        }
        catch (Exception e)
        {
          // The failure is shown in the status text, and false tells CheckCurrentFileSave to abort
          // the pending new or open.
          Instance.DC.ErrorMessageText = String.Format("Failed to save the file! Error: {0}", e.Message);
          return false;
        }
      }
      else
        return SaveAsTestCaseFile();
    }

    // save test case. Return false if save has been cancelled
    public bool SaveAsTestCaseFile()
    {
      var sfd = new SaveFileDialog
      {
        FileName = App.TestPlan.IsFileNameAssigned ? App.TestPlan.FileName : null,
        Filter = "SQL Test Plan|*.sqlt|All Files|*.*",
        Title = "Save Test Plan to File",
        OverwritePrompt = true
      };

      // ShowDialog returns a nullable bool, and only true counts. On cancel the old error text
      // stays and false is returned.
      if (sfd.ShowDialog(Instance) == true)
      {
        try
        {
          App.TestPlan.SaveAs(sfd.FileName);
          Instance.DC.ErrorMessageText = null;
          return true;
        }
        catch (Exception e)
        {
          Instance.DC.ErrorMessageText = String.Format("Failed to save the file! Error: {0}", e.Message);
          return false;
        }
      }
      else
        return false;
    }

    // load test case
    public void OpenTestCaseFile()
    {
      if (!CheckCurrentFileSave())
        return;

      var ofd = new OpenFileDialog
      {
        FileName = App.TestPlan.IsFileNameAssigned ? App.TestPlan.FileName : null,
        Filter = "SQL Test Plan|*.sqlt|All Files|*.*",
        Title = "Open Test Plan File"
      };

      if (ofd.ShowDialog(Instance) == true)
      {
        try
        {
          // App.LoadTestPlan swaps in the new plan only after Load succeeds, so a failed load
          // keeps the current plan.
          App.LoadTestPlan(ofd.FileName);
          Instance.DC.ErrorMessageText = null;
        }
        catch (Exception e)
        {
          Instance.DC.ErrorMessageText = String.Format("Failed to load the file! Error: {0}", e.Message);
        }
      }
    }

    // add new test case
    public void AddNewTestCase()
    {
      // Adding is allowed only with a licence or during the trial period.
      if (!SQLTester.Support.License.IsLicensed && !SQLTester.Support.License.IsInTrialPeriod)
      {
        MessageBox.Show("This is unlicensed installation of SQL Tester. This feature is disabled.", "Unlicensed installation", MessageBoxButton.OK, MessageBoxImage.Hand);
        return;
      }

      var tcw = new TestCaseDetailsWindow { Owner = Instance };

      if (tcw.ShowDialog() == true)
      {
        var tc = tcw.DC.TestCase;
        // Only a dialog closed with true adds the test case. The plan's change event then
        // refreshes the window.
        App.TestPlan.AddTestCase(tc);
      }
    }

    // edit selected test case
    public void EditSelectedTestCase()
    {
      if (!SQLTester.Support.License.IsLicensed && !SQLTester.Support.License.IsInTrialPeriod)
      {
        MessageBox.Show("This is unlicensed installation of SQL Tester. This feature is disabled.", "Unlicensed installation", MessageBoxButton.OK, MessageBoxImage.Hand);
        return;
      }

      // The selection is static, shared through TestCaseItem_, not held by this window.
      var tci = TestCaseItem_.SelectedItem;
      if (tci == null)
      {
        MessageBox.Show("Please select the Test Case which you would like to edit before clicking this button.",
          "Item is not selected", MessageBoxButton.OK, MessageBoxImage.Information);
        return;
      }

      // The existing test case is passed in, and the edited result returned in DC.TestCase is
      // applied through UpdateTestCase.
      var tcw = new TestCaseDetailsWindow(tci.TestCase) { Owner = this };
      if (tcw.ShowDialog() == true)
      {
        var tc = tcw.DC.TestCase;
        tci.UpdateTestCase(tc);
      }
    }

    // delete selected test case
    public void DeleteSelectedTestCase()
    {
      var tci = TestCaseItem_.SelectedItem;
      if (tci == null)
      {
        MessageBox.Show("Please select the Test Case which you would like to delete before clicking this button.",
          "Item is not selected", MessageBoxButton.OK, MessageBoxImage.Information);
        return;
      }

      App.TestPlan.DeleteTestCase(tci.TestCase);
      // The selection is cleared so it no longer points at the removed test case.
      TestCaseItem_.SelectedItem = null; // as it's deleted
    }

    // handler for key down event - host to shortcuts
    void Window_KeyDown(object sender, KeyEventArgs e)
    {
      // Only the left Ctrl key is checked. With right Ctrl held, the else branch runs, so Delete
      // still deletes.
      var ctrlState = Keyboard.GetKeyStates(Key.LeftCtrl);

      if ((ctrlState & KeyStates.Down) == KeyStates.Down)
      {
        switch (e.Key)
        {
          case Key.N:
            NewTestCaseFile();
            break;
          case Key.O:
            OpenTestCaseFile();
            break;
          case Key.S:
            // The result is ignored here, because failures already show in the status text.
            SaveTestCaseFile();
            break;
        }
      }
      else
      {
        switch (e.Key)
        {
          case Key.Delete:
            DeleteSelectedTestCase();
            break;
        }
      }
    }

    // run a test
    public void RunTest()
    {
      // The selection is cleared before the run view replaces the design view.
      TestCaseItem_.SelectedItem = null; // precaution - as it's going to update values next time
      SwitchToView(typeof(TestRunView));
    }

    // export test report to XML file
    public void ExportTestReportToXML()
    {
      // There is a report only while the run view is shown. Switching back to design mode disposes
      // it.
      var trv = panPage.Child as TestRunView;
      if (trv == null)
      {
        MessageBox.Show("We don't have a Test Report yet as there was no test run.\n\nPlease run the test first and then click here.",
          "Function is no availabe yet", MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      // For a plan at C:\Plans\Orders.sqlt and database Shop, the name is C:\Plans\<yyyyMMdd> -
      // Shop - Orders.xml, where the date is the current date with year, month and day zero-padded
      // to 4, 2 and 2 digits. A plan with no file gives null, so the dialog starts empty.
      var defaultReportName = App.TestPlan.IsFileNameAssigned ?
        Path.Combine(Path.GetDirectoryName(App.TestPlan.FileName),
          String.Format("{0:0000}{1:00}{2:00} - {3} - {4}.xml", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, App.DBName,
            Path.GetFileNameWithoutExtension(App.TestPlan.FileName)))
        : null;

      // show save file dialog
      var sfd = new SaveFileDialog
      {
        FileName = defaultReportName,
        Filter = "XML File|*.xml|All Files|*.*",
        Title = "Save Test Report to XML File",
        OverwritePrompt = true
      };

      var saveFileResult = sfd.ShowDialog(Instance);
      // Old error text is cleared whether the user saves or cancels.
      Instance.DC.ErrorMessageText = null;

      if (saveFileResult == true)
      {
        try
        {
          trv.DC.TestReportExportToXML(sfd.FileName);
          // Opens the written file with the program the system associates with it. An error here
          // is caught by the same handler as a failed export.
          Process.Start(sfd.FileName);
        }
        catch (Exception e)
        {
          Instance.DC.ErrorMessageText = String.Format("Failed to save the file! Error: {0}", e.Message);
        }
      }
    }

    // export test report to PDF file
    public void ExportTestReportToPDF()
    {
      var trv = panPage.Child as TestRunView;
      if (trv == null)
      {
        MessageBox.Show("We don't have a Test Report yet as there was no test run.\n\nPlease run the test first and then click here.",
          "Function is no availabe yet", MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      // Builds the same dated default name as the XML export, with a .pdf extension.
      var defaultReportName = App.TestPlan.IsFileNameAssigned ?
        Path.Combine(Path.GetDirectoryName(App.TestPlan.FileName),
          String.Format("{0:0000}{1:00}{2:00} - {3} - {4}.pdf", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, App.DBName,
            Path.GetFileNameWithoutExtension(App.TestPlan.FileName)))
        : null;

      // show save file dialog
      var sfd = new SaveFileDialog
      {
        FileName = defaultReportName,
        Filter = "PDF File|*.pdf|All Files|*.*",
        Title = "Save Test Report to PDF File",
        OverwritePrompt = true
      };

      var saveFileResult = sfd.ShowDialog(Instance);
      Instance.DC.ErrorMessageText = null;

      if (saveFileResult == true)
      {
        try
        {
          trv.DC.TestReportExportToPDF(sfd.FileName);
          // Opens the PDF after it is written. An error from opening it is reported through the
          // same message as a failed export.
          Process.Start(sfd.FileName);
        }
        catch (Exception e)
        {
          Instance.DC.ErrorMessageText = String.Format("Failed to save the file! Error: {0}", e.Message);
        }
      }
    }
  }
}
