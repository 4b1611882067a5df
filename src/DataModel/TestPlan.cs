/*
 * Holds an ordered list of test cases and keeps it in step with an XML file carrying the .sqlt
 * extension. Every case that is created, added or loaded is hooked to TestCaseChanged, so a change
 * in any case is passed on through the plan's OnChanged delegate. Adding, deleting, loading and
 * saving raise OnChanged as well. The plan counts as dirty when its own flag or any case's flag is
 * set, and a save clears all of them. Save needs a file name already set by SaveAs or Load; both
 * save calls write through SaveToFile, which writes the root element and has each case write its
 * own element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Xml;

namespace Syteto.SQLTester.DataModel
{
    public class TestPlan
    {
        /// <summary>
        /// Items returns this same list, so a case added straight to it skips the OnChanged hookup
        /// that AddTestCase does.
        /// </summary>
        private List<TestCase> items = new List<TestCase>();
        public List<TestCase> Items 
        { 
            get
            {
                return items;
            }
        }
        private string filePathName;

        private bool isDirty;

        /// <summary>
        /// This is a public delegate field, not an event. The plan calls it with a null sender for
        /// state changes and with the case itself when one is added.
        /// </summary>
        public EventHandler<EventArgs> OnChanged;

        public bool IsFileNameAssigned
        {
            get
            {
                return !string.IsNullOrEmpty(filePathName);
            }
        }

        public string FileName
        {
            get
            {
                return string.IsNullOrEmpty(filePathName) 
                    ? "New test plan"
                    : filePathName;
            }
        }

        /// <summary>
        /// The getter is true when the plan's own flag or any case's flag is set. The setter
        /// changes only the plan's flag and raises OnChanged only when that flag actually changes.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (isDirty)
                {
                    return true;
                }
                foreach (var item in items)
                {
                    if (item.IsDirty)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                if(isDirty != value)
                {
                    isDirty = value;
                    if (OnChanged != null)
                    {
                        OnChanged(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Dirty with cases gives true. Dirty with no cases gives true only once a file name
        /// exists, for example after every case of a loaded plan is deleted; a new plan that was
        /// emptied again gives false.
        /// </summary>
        public bool IsNeedToBeSaved
        {
            get
            {
                if (!IsDirty)
                {
                    return false;
                }
                else if (items.Count > 0)
                {
                    return true;
                }
                else if (string.IsNullOrEmpty(filePathName))
                {
                    return false;
                }
                return true;
            }
        }

        public TestCase AddNewTestCase()
        {
            var newCase = new TestCase();
            newCase.OnChanged += new EventHandler<EventArgs>(TestCaseChanged);
            items.Add(newCase);
            IsDirty = true;
            if (OnChanged != null)
            {
                // The sender is the new case, so listeners can tell an addition apart from other
                // changes.
                OnChanged(newCase, null);
            }
            return newCase;
        }
        public void AddTestCase(TestCase item)
        {
            item.OnChanged += new EventHandler<EventArgs>(TestCaseChanged);
            items.Add(item);
            IsDirty = true;
            if (OnChanged != null)
            {
                OnChanged(item, null);
            }
        }

        /// <summary>
        /// A case's change is passed on with a null sender and does not set the plan's flag;
        /// IsDirty reads the case's own flag instead.
        /// </summary>
        private void TestCaseChanged(object sender, EventArgs e)
        {
            if (OnChanged != null)
            {
                OnChanged(null, null);
            }
        }

        public void Save()
        {
            if(string.IsNullOrEmpty(filePathName))
            {
                throw new Exception("Save() is called when current File Name is not set!");
            }
            SaveToFile(filePathName);
        }

        public void SaveAs(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new Exception("SaveAs() is called with an empty File Name specified!");
            }
            SaveToFile(fileName);
        }

        private void SaveToFile(string fileName)
        {
            // The extension is forced to .sqlt, so SaveAs("plan.xml") writes plan.sqlt and
            // FileName then reports that path. An existing file is deleted before XmlWriter.Create
            // opens it.
            fileName = Path.ChangeExtension(fileName, "sqlt");
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            using (XmlWriter writer = XmlWriter.Create(fileName))
            {
                writer.WriteStartDocument();
                SaveToXML(writer);
                writer.WriteEndDocument();
            }
            filePathName = fileName;

            foreach (var item in items)
            {
                item.IsDirty = false;
            }
            // Setting the raw flag first makes the setter below see a change. OnChanged then fires
            // even when only case flags were dirty and the plan flag was already false.
            isDirty = true; // hack
            IsDirty = false;
        }

        public void SaveToXML(XmlWriter writer)
        {
            writer.WriteStartElement("SQLTester.TestPlan");
            foreach (TestCase item in items)
            {
                item.SaveToXmlFile(writer, "SQLTester.TestCase");
            }
            writer.WriteEndElement();
        }

        public void Load(String fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new Exception("Load() is called with an empty File Name specified!");
            }
            if (!File.Exists(fileName))
            {
                throw new Exception("Load() is called with the name of a non existing specified!");
            }
            // The list is cleared before parsing, so if parsing throws, the plan is left empty and
            // filePathName keeps its old value.
            items.Clear();
            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external DTDs and entities that the file refers to are not
            // fetched.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(fileName);
            // A file whose root element has another name gives an empty plan that still takes this
            // file name. The name is kept as given, without the .sqlt extension that saving
            // forces.
            XmlNode root = xmlDocument.SelectSingleNode("SQLTester.TestPlan");
            if (root != null)
            {
                var xmlItems = root.SelectNodes("SQLTester.TestCase");
                if (xmlItems != null && xmlItems.Count > 0)
                {
                    foreach (XmlNode node in xmlItems)
                    {
                        var item = new TestCase(node);
                        item.OnChanged += new EventHandler<EventArgs>(TestCaseChanged);
                        items.Add(item);
                    }
                }
            }
            filePathName = fileName;
            IsDirty = false;
            // This call is unconditional because the IsDirty setter fires only when the flag
            // changes, so reloading a plan that was already clean would otherwise raise nothing.
            if (OnChanged != null)
            {
                OnChanged(null, null);
            }
        }

        /// <summary>
        /// Builds the next key from the highest first letter and the highest number parsed from the
        /// first digit onward. For example, keys A0003 and b0010 give the letter B and the numbers
        /// 3 and 10, so the result is B0011. With no keyed cases the result is A0001. Numbers are
        /// padded to four digits but not cut past 9999.
        /// </summary>
        public string GetNewTestCaseKey()
        {
            char lastLetter = 'A';
            
            foreach (TestCase item in items)
            {
                // A case with no key yet, as AddNewTestCase leaves it, takes no part.
                if (string.IsNullOrEmpty(item.Key))
                {
                    continue;
                }
                // A first character that sorts below 'A', such as a digit, never replaces the
                // default letter.
                var l = item.Key.ToUpperInvariant()[0];
                if (l > lastLetter)
                {
                    lastLetter = l;
                }
            }
            int lastNumber = 1;
            foreach (TestCase item in items)
            {
                var number = 0;
                // A key without digits gives start -1 and number 0, which is below lastNumber and
                // so is ignored. A null key is treated as empty here.
                var start = (item.Key ?? "").IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
                // Digits followed by other text, as in A12X, fail to parse and become -1, so the
                // key is skipped.
                if (start >= 0 && !int.TryParse(item.Key.Substring(start), out number))
                {
                        number = -1;
                }
                if (number >= lastNumber)
                {
                    lastNumber = number + 1;
                }
            }
            return string.Format("{0}{1:0000}", lastLetter, lastNumber);
        }

        /// <summary>
        /// Keys are compared without regard to case, and the except instance is skipped, so a case
        /// being renamed does not clash with its own current key. A null key matches another case
        /// whose key is also null.
        /// </summary>
        public bool IsUniqueKey(string key, TestCase except)
        {
            foreach (TestCase item in items)
            {
                if (!object.ReferenceEquals(item, except)
                    && string.Equals(key, item.Key, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first match found without regard to case, or null when there is none.
        /// </summary>
        public TestCase FindTestCaseByKey(string key)
        {
            foreach (TestCase item in items)
            {
                if (string.Equals(item.Key, key, StringComparison.InvariantCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        public void DeleteTestCase(TestCase testCase)
        {
            // Deleting a case that is not in the plan does nothing and raises nothing.
            if (items.Contains(testCase))
            {
                items.Remove(testCase);
                IsDirty = true;
                if (OnChanged != null)
                {
                    OnChanged(null, null);
                }
            }
        }
    }
}
