/*
 * Tests TestPlan: a saved plan reopens with all its cases and checks, damaged or missing files
 * throw, new keys follow existing ones, and cases can be deleted. xUnit creates a new instance for
 * each test, so each test gets its own temp folder, made in the constructor and removed in
 * Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.DataModel.CheckTypes;
using Xunit;

namespace Syteto.SQLTester.Tests
{
    public class TestPlanTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps parallel or repeated runs from sharing files.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "sqltester-" + Guid.NewGuid().ToString("N"));

        public TestPlanTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the plan files the test wrote.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SavedPlanOpensWithItsCasesAndEveryCheck()
        {
            var plan = new TestPlan();
            var tc = plan.AddNewTestCase();
            tc.Key = "A0001";
            // Angle brackets, ampersand, quotes and a newline must survive XML escaping on save
            // and load.
            tc.Name = "Orders <open> & \"paid\"";
            tc.Description = "Line one\nline two";
            tc.SQLScript = "SELECT COUNT(*) AS [Total] FROM [Orders] WHERE [Status] = 'open'";
            tc.Checks[0].PositiveOutcomeResult = CheckOutcome.ConditionPassed;
            tc.Checks.Add(new Check_ReturnedResults { PositiveOutcomeResult = CheckOutcome.ConditionPassed, NegativeOutcomeResult = CheckOutcome.TestFailed });
            // NegativeOutcomeResult is left at its default, and the round trip must still compare
            // equal.
            tc.Checks.Add(new Check_NumberOfRows { IntA = 3, CheckOperator = CheckValueOperator.Less, PositiveOutcomeResult = CheckOutcome.ConditionPassed });
            tc.Checks.Add(new Check_ColumnValue { StrA = "Total", StrB = "5", CheckOperator = CheckValueOperator.GreaterOrEqual, PositiveOutcomeResult = CheckOutcome.TestCasePassed, NegativeOutcomeResult = CheckOutcome.TestCaseFailed });
            plan.AddNewTestCase().Key = "A0002";

            plan.SaveAs(Path.Combine(folder, "plan.xml"));
            // Saving to a ".xml" path stores the file under ".sqlt", and FileName records the new
            // path.
            Assert.Equal(Path.Combine(folder, "plan.sqlt"), plan.FileName);
            Assert.False(plan.IsDirty);

            var loaded = new TestPlan();
            loaded.Load(plan.FileName);
            // Loading leaves the plan clean, just as saving does.
            Assert.False(loaded.IsDirty);
            Assert.Equal(new[] { "A0001", "A0002" }, loaded.Items.Select(i => i.Key));
            var lc = loaded.Items[0];
            Assert.Equal(tc.Name, lc.Name);
            Assert.Equal(tc.Description, lc.Description);
            Assert.Equal(tc.SQLScript, lc.SQLScript);
            Assert.Equal(tc.Checks.Count, lc.Checks.Count);
            for (int i = 0; i < tc.Checks.Count; i++)
            {
                var a = tc.Checks[i];
                var b = lc.Checks[i];
                Assert.Equal(a.GetType(), b.GetType());
                Assert.Equal(a.CheckType, b.CheckType);
                Assert.Equal(a.CheckOperator, b.CheckOperator);
                Assert.Equal(a.IntA, b.IntA);
                // Null strings come back as empty strings, so the test compares against the
                // null-coalesced value.
                Assert.Equal(a.StrA ?? "", b.StrA);
                Assert.Equal(a.StrB ?? "", b.StrB);
                Assert.Equal(a.PositiveOutcomeResult, b.PositiveOutcomeResult);
                Assert.Equal(a.NegativeOutcomeResult, b.NegativeOutcomeResult);
            }

            // An edited copy is independent of the case it was made from, check by check.
            var copy = new TestCase(lc);
            // Index 3 is the column-value check. Its type and the original's StrB of "5" must both
            // survive the edit.
            copy.Checks[3].StrB = "7";
            Assert.IsType<Check_ColumnValue>(copy.Checks[3]);
            Assert.Equal("5", lc.Checks[3].StrB);
        }

        [Fact]
        public void DamagedOrMissingPlanFailsToOpenWithAMessage()
        {
            var file = Path.Combine(folder, "damaged.sqlt");
            // The only check has an unknown Type, so LoadFromXml throws a message naming "Bogus".
            File.WriteAllText(file,
                "<SQLTester.TestPlan><SQLTester.TestCase><Key>A0001</Key><ResultChecks>" +
                "<Check><Type>Bogus</Type></Check></ResultChecks></SQLTester.TestCase></SQLTester.TestPlan>");
            var ex = Assert.Throws<Exception>(() => new TestPlan().Load(file));
            Assert.Contains("Bogus", ex.Message);

            // Assert.Throws matches the exact type, so a missing file must surface as a plain
            // Exception, not a more specific one.
            Assert.Throws<Exception>(() => new TestPlan().Load(Path.Combine(folder, "none.sqlt")));
        }

        [Fact]
        public void NewKeysFollowTheHighestLetterAndNumberAndKeysAreUnique()
        {
            var plan = new TestPlan();
            // An empty plan starts numbering at A0001.
            Assert.Equal("A0001", plan.GetNewTestCaseKey());

            plan.AddNewTestCase().Key = "A0003";
            var b = plan.AddNewTestCase();
            b.Key = "B0010";
            plan.AddNewTestCase().Key = "A12x";
            plan.AddNewTestCase();
            plan.AddNewTestCase().Key = "";
            // B0010 is neither the first nor the last key added, yet its letter and number lead,
            // so the next key is B0011.
            Assert.Equal("B0011", plan.GetNewTestCaseKey());

            // Key comparison ignores case. The second argument excludes that case, so a case
            // keeping its own key still counts as unique.
            Assert.False(plan.IsUniqueKey("b0010", null));
            Assert.True(plan.IsUniqueKey("b0010", b));
            Assert.True(plan.IsUniqueKey("B0011", null));
            Assert.Same(b, plan.FindTestCaseByKey("b0010"));
        }

        [Fact]
        public void DeletingRemovesTheCaseAndMarksThePlanChanged()
        {
            var file = Path.Combine(folder, "plan.sqlt");
            var plan = new TestPlan();
            var tc = plan.AddNewTestCase();
            tc.Key = "A0001";
            plan.SaveAs(file);

            int changes = 0;
            plan.OnChanged += (s, e) => changes++;
            // Deleting a case that is not in the plan raises no change and leaves it clean.
            plan.DeleteTestCase(new TestCase());
            Assert.Equal(0, changes);
            Assert.False(plan.IsDirty);

            plan.DeleteTestCase(tc);
            Assert.Empty(plan.Items);
            Assert.True(changes > 0);
            Assert.True(plan.IsNeedToBeSaved);

            // Save reuses the path from SaveAs, so reloading that file shows the deletion was
            // written.
            plan.Save();
            var loaded = new TestPlan();
            loaded.Load(file);
            Assert.Empty(loaded.Items);
        }
    }
}
