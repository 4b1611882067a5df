/*
 * Runs the loaded test plan on a background thread, exposes its progress and outcome for binding,
 * and exports the finished run as XML or PDF. The constructor wraps each plan item, tells App a
 * test started and starts Run, which reads module versions from the database, executes the test
 * cases in order and tells App when it ends. The worker thread writes the shared fields startTime,
 * endTime, progressIndex and testResult and raises change notifications for the derived properties
 * that read them. The exports read the same fields and expect a finished run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.PDFExport;
using Syteto.SQLTester.UI.TestRunParts;
using Syteto.SQLTester.Utility;

namespace Syteto.SQLTester.UI
{
    public class TestRunView_ : UIControllerBase
    {
        //Properties
        System.Threading.Thread workingThread = null;
        /// <summary>
        /// Stays null if the version query fails, which drops the DatabaseModuleVersions element
        /// from the XML report.
        /// </summary>
        IEnumerable<DbModuleVersionItem_> databaseModuleVersions = null;
        /// <summary>
        /// One wrapper per plan item, in plan order; the list is fixed after construction.
        /// </summary>
        List<TestCaseItem_> testCases = null;

        DateTime? startTime = null;
        DateTime? endTime = null;

        /// <summary>
        /// Count of test cases already run; set to the total when the run stops early or throws, so
        /// the bar ends full.
        /// </summary>
        int progressIndex = 0;
        /// <summary>
        /// Null while the run is in progress; the derived text, color and image fall back to their
        /// neutral values until it is set.
        /// </summary>
        CheckOutcome? testResult = null;

        public TestRunView_()
        {
            //Create TestCaseItems
            testCases = new List<TestCaseItem_>();
            foreach (var x in App.TestPlan.Items)
            {
                testCases.Add(new TestCaseItem_(x));
            }

            //Notify
            App.TestStarted();

            //Create thread
            workingThread = new System.Threading.Thread(Run);
            // A background thread does not keep the process alive at exit, so closing the app does
            // not wait for a running test.
            workingThread.IsBackground = true;
            workingThread.Start();
        }

        //UI Properties
        public IEnumerable<TestCaseItem_> TestCaseItems
        {
            get
            {
                return this.testCases;
            }
        }

        public string TestStartDateAndTimeText
        {
            get
            {
                if (startTime.HasValue)
                {
                    // Elapsed time uses the hh component, which is hours within a day, so a run of
                    // 25 hours 3 minutes shows as 01:03:00.
                    if (endTime.HasValue)
                        return string.Format("Date {0}, Test Started at {1}, finished at {2}, time elapsed {3}", 
                                            startTime.Value.Date.ToShortDateString(), 
                                            startTime.Value.ToLongTimeString(),
                                            endTime.Value.ToLongTimeString(),
                                            (endTime.Value - startTime.Value).ToString(@"hh\:mm\:ss"));
                    else
                        return string.Format("Date {0}, Test Started at {1} and not finished yet.", 
                                            startTime.Value.Date.ToShortDateString(),
                                            startTime.Value.ToLongTimeString());
                }
                else
                    return "Not started yet.";
            }
        }

        public string TestUserText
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
                return string.Format("{1} @ {0}", App.DBServer, App.DBName);
            }
        }

        public string TestPlanFileText
        {
            get
            {
                // Plan file name without folder or extension, with " (changed)" added when the
                // plan has unsaved edits, e.g. "Smoke (changed)".
                return string.Format("{0}{1}", Path.GetFileNameWithoutExtension(App.TestPlan.FileName), App.TestPlan.IsDirty ? " (changed)" : string.Empty);
            }
        }

        public IEnumerable<DbModuleVersionItem_> DatabaseModuleVersionItems
        {
            get
            {
                return this.databaseModuleVersions;
            }
        }

        public int ProgressTotal
        {
            get
            {
                return testCases.Count();
            }
        }

        public int ProgressCurrent
        {
            get
            {
                return progressIndex;
            }
        }

        public string ProgressText
        {
            get
            {
                // A final result overrides the percentage; otherwise the text is an integer
                // percent plus counts, e.g. 3 of 8 gives 3*100/8 = 37 and "37% (3/8)". With no
                // cases and no result the text is empty, which also avoids dividing by zero.
                if (testResult.HasValue)
                {
                    switch (testResult.Value)
                    {
                        case CheckOutcome.TestFailed:
                        case CheckOutcome.TestCaseFailed:
                            return "FAILED";
                        case CheckOutcome.TestCasePassed:
                        case CheckOutcome.ConditionPassed:
                            return "PASS";
                    }
                }
                if (ProgressTotal > 0)
                    return string.Format("{0}% ({1}/{2})", ProgressCurrent * 100 / ProgressTotal, ProgressCurrent, ProgressTotal);
                else
                    return string.Empty;
            }
        }

        public string ProgressColor
        {
            get
            {
                if (testResult.HasValue)
                {
                    switch (testResult.Value)
                    {
                        case CheckOutcome.TestFailed:
                        case CheckOutcome.TestCaseFailed:
                            return "#FF0000";
                        case CheckOutcome.TestCasePassed:
                        case CheckOutcome.ConditionPassed:
                            return "#00FF00";
                    }
                }

                // Yellow while no result is set or the result is any other outcome.
                return "#FFFF00";
            }
        }

        public Uri TestResultImageSource
        {
            get
            {
                if (testResult.HasValue)
                {
                    switch (testResult.Value)
                    {
                        case CheckOutcome.TestFailed:
                        case CheckOutcome.TestCaseFailed:
                            return new Uri("pack://application:,,,/SQLTester;component/Resources/Buttons/xred.png");
                        case CheckOutcome.TestCasePassed:
                        case CheckOutcome.ConditionPassed:
                            return new Uri("pack://application:,,,/SQLTester;component/Resources/Buttons/tickgreen.png");
                    }
                }
                // No image until a pass or fail result is known.
                return null;
            }
        }

        public bool IsTestReportExportAvailable
        {
            get
            {
                // True once a result exists, whether from a completed loop or a caught exception.
                return testResult.HasValue;
            }
        }


        void Run()
        {
            // Order is fixed: versions, then test cases, then App.TestEnded, all on the worker
            // thread.
            GetDatabaseModulesVersion();
            DoTheTest();
            App.TestEnded(); //Notify
        }

        void GetDatabaseModulesVersion()
        {
            try
            {
                var items = new List<DbModuleVersionItem_>();

                // Returns one row per DBModule, ordered by module name, with MAX(ScriptFileName)
                // reported as its version.
                string selectSql = "SELECT\n  [DBModule]\n, MAX([ScriptFileName]) AS [Version]\nFROM [DBModuleVersion]\nGROUP BY [DBModule]\nORDER BY [DBModule] ASC";
                var command = App.DbConnection.CreateCommand();
                command.CommandText = selectSql;
                using (command)
                using (var reader = command.ExecuteReader())
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            string dbModule = reader["DBModule"].ToString();
                            string version = reader["Version"].ToString();
                            var item = new DbModuleVersionItem_(dbModule, version);
                            items.Add(item);
                        }
                        reader.Close();
                    }
                }

                // The list is published only after all rows are read; any exception leaves
                // databaseModuleVersions unset and is swallowed, and the test still runs.
                databaseModuleVersions = items;
                this.NotifyPropertyChange("DatabaseModuleVersionItems");
            }
            catch (Exception) { }
        }

        void DoTheTest()
        {
            this.startTime = DateTime.Now;
            this.NotifyPropertyChange("TestStartDateAndTimeText");

            int failuresNumber = 0;

            try
            {
                // Shared state is reset first so the bound views show zero progress and no result
                // before any test case runs.
                progressIndex = 0;
                this.testResult = null;
                CheckOutcome? outcome = null;

                this.NotifyPropertyChange("ProgressTotal,ProgressCurrent,ProgressText,ProgressColor,TestResultImageSource");

                //First reset all...
                foreach (var item in testCases)
                    item.Reset();

                // All items are reset before the first one runs, so earlier results never mix with
                // this run; each pass notifies before Run so the bar shows the index of the case
                // now running.
                foreach (var item in testCases)
                {
                    this.NotifyPropertyChange("ProgressTotal,ProgressCurrent,ProgressText,ProgressColor");

                    outcome = item.Run();
                    progressIndex++;

                    // Any outcome other than ConditionPassed counts as a failure here, and a
                    // nonzero count forces TestFailed in the finally block.
                    if (outcome != CheckOutcome.ConditionPassed)
                        failuresNumber++;

                    // TestFailed stops the whole run: remaining cases are skipped and progress
                    // jumps to the total.
                    if (outcome == CheckOutcome.TestFailed)
                    {
                        progressIndex = testCases.Count;
                        break;
                    }
                }

                // The result is the last case's outcome, or TestCasePassed when the plan has no
                // cases and outcome stays null.
                this.testResult = outcome ?? CheckOutcome.TestCasePassed;
            }
            catch (Exception ex)
            {
                // Any exception in the loop marks the whole run failed, shows its message and
                // fills the bar.
                this.ErrorMessageText = ex.Message;
                progressIndex = ProgressTotal;
                this.testResult = CheckOutcome.TestFailed;
            }
            finally
            {
                // Runs after both paths; endTime is set here so the elapsed text and exports see
                // it, and the failure count can override a passing last outcome, e.g. outcomes
                // TestCaseFailed then ConditionPassed end as TestFailed.
                workingThread = null;
                this.endTime = DateTime.Now;

                //Correct status if there were failures around!
                if (failuresNumber > 0)
                    this.testResult = CheckOutcome.TestFailed;

                this.NotifyPropertyChange("TestStartDateAndTimeText,TestResultImageSource,ProgressTotal,ProgressCurrent,ProgressText,ProgressColor");
            }
        }

        //-------------------------------------------------

        public void TestReportExportToXML(string fileName)
        {
            // An existing file is deleted first, then rewritten from scratch.
            if (File.Exists(fileName))
                File.Delete(fileName);

            using (var writer = XmlWriter.Create(fileName))
            {
                writer.WriteStartDocument();
                //<SQLTester.TestReport>
                writer.WriteStartElement("SQLTester.TestReport");

                // The plan's own XML comes first under the root, followed by one SQLTester.TestRun
                // element holding TestDetails and TestCaseResults.
                App.TestPlan.SaveToXML(writer);

                writer.WriteStartElement("SQLTester.TestRun");
                SaveTestDetailsToXML(writer);
                SaveTestReportToXML(writer);
                writer.WriteEndElement();
                //</SQLTester.TestReport>
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }



        void SaveTestDetailsToXML(XmlWriter writer)
        {
            writer.WriteStartElement("TestDetails");

            // Dates and times use the current culture's short date and long time formats; elapsed
            // time is written only when endTime exists, which DoTheTest sets after startTime.
            if (this.startTime.HasValue)
            {
                writer.SaveStringValue("TestDate", this.startTime.Value.Date.ToShortDateString());
                writer.SaveStringValue("StartTime", this.startTime.Value.ToLongTimeString());
            }
            if (this.endTime.HasValue)
            {
                writer.SaveStringValue("EndTime", this.endTime.Value.ToLongTimeString());
                writer.SaveStringValue("ElapsedTime", (this.endTime.Value - this.startTime.Value).ToString(@"hh\:mm\:ss"));
            }

            writer.SaveStringValue("WindowsUser", App.UserName.ToString());
            writer.SaveStringValue("MachineName", System.Environment.MachineName);

            writer.SaveStringValue("TestPlanFileName", this.TestPlanFileText);
            writer.SaveStringValue("DatabaseServer", App.DBServer);
            writer.SaveStringValue("DatabaseName", App.DBName);

            if (this.databaseModuleVersions != null)
            {
                writer.WriteStartElement("DatabaseModuleVersions");
                foreach (var x in this.databaseModuleVersions)
                {
                    writer.WriteStartElement("DBModule");
                    writer.SaveStringAttribute("Name", x.DBModule);
                    writer.SaveStringAttribute("Version", x.Version);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            //Put here global test result
            {
                string status = null;
                // PASS and FAIL follow the same outcome groups as ProgressText; no result or any
                // other outcome writes UNKNOWN.
                if (this.testResult.HasValue)
                {
                    switch (this.testResult.Value)
                    {
                        case CheckOutcome.ConditionPassed:
                        case CheckOutcome.TestCasePassed:
                            status = "PASS";
                            break;

                        case CheckOutcome.TestFailed:
                        case CheckOutcome.TestCaseFailed:
                            status = "FAIL";
                            break;
                    }
                }
                if (string.IsNullOrEmpty(status))
                    status = "UNKNOWN";

                writer.SaveStringValue("TestResult", status);
            }

            writer.WriteEndElement();
        }

        void SaveTestReportToXML(XmlWriter writer)
        {
            writer.WriteStartElement("TestCaseResults");
            if (this.testCases != null)
            {
                foreach (var item in this.testCases)
                {
                    writer.WriteStartElement("TestCase");
                    writer.SaveStringAttribute("Key", item.TestCase.Key);
                    writer.SaveStringAttribute("Name", item.TestCase.Name);
                    // Executed is decided by a non-empty ResultText; Message is added only when
                    // there is error text.
                    if (!string.IsNullOrEmpty(item.ResultText))
                    {
                        writer.SaveStringValue("Executed", "true");
                        writer.SaveStringValue("ElapsedTime", item.TimeElapsed);
                        writer.SaveStringValue("Result", item.ResultText);
                        if (!string.IsNullOrEmpty(item.ErrorMessageText))
                            writer.SaveStringValue("Message", item.ErrorMessageText);
                    }
                    else
                        writer.SaveStringValue("Executed", "false");

                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        public void TestReportExportToPDF(string fileName)
        {
            using (var pdf = new PDF(fileName))
            {
                // Reads startTime.Value and endTime.Value, so it needs a run that has both set;
                // the status passed is ProgressText, which is PASS or FAILED once a result exists.
                pdf.WriteHeaderInfo(this.TestPlanFileText, this.startTime.Value.Date.ToShortDateString(), this.startTime.Value.ToLongTimeString()
                    , this.endTime.Value.ToLongTimeString(), (this.endTime.Value - this.startTime.Value).ToString(@"hh\:mm\:ss")
                    , this.ProgressText, databaseModuleVersions);

                if (this.testCases != null)
                {
                    // Each case is printed in plan order before PrintDocumentEnding closes the
                    // content.
                    foreach (var item in this.testCases)
                        pdf.PrintTestCaseResult(item);
                }

                pdf.PrintDocumentEnding();
            }
        }
    }
}
