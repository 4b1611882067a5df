/*
 * Models one test case: a keyed, named SQL script with a description, an ordered list of result
 * checks, and a dirty flag that raises OnChanged when it flips. A new case starts with one error
 * check whose positive outcome is TestCasePassed. A case built from XML starts clean, with exactly
 * the checks stored under ResultChecks. SaveToXmlFile writes the element names the XML constructor
 * reads. Update replaces every field from another case, copying each check through
 * TestResultCheck.CopyFrom, and marks the case dirty.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Syteto.SQLTester.Utility;
using System.Xml.Serialization;

namespace Syteto.SQLTester.DataModel
{
    /// <summary>
    /// Model representing one automated-check
    /// </summary>
    public class TestCase
    {
    	/// <summary>
    	/// An event to signal if the case is dirty
    	/// </summary>
    	public EventHandler<EventArgs> OnChanged;

    	public String Key { get; set; }

    	public String Name { get; set; }

        public String Description { get; set; }

        public String SQLScript { get; set; }
        
        private Boolean isDirty;

        public List<TestResultCheck> Checks { get; private set; }
        
        public Boolean IsDirty { 
        	get { return isDirty; } 
        	set {
        		// Only an actual change raises OnChanged, so setting true twice in a row fires
        		// once.
        		if(isDirty != value)
    			{ 
    				isDirty = value;
    				// The delegate is copied to a local before the null test, so the call below
    				// uses the same value that was tested.
    				EventHandler<EventArgs> changed = OnChanged;
    				// Handlers receive null as the EventArgs and must not read it.
    				if(changed != null) { changed(this, null); }
    			}
        	} 
        }

        public TestCase()
        {
        	this.isDirty = false;
            this.Checks = new List<TestResultCheck>();
            this.Checks.Add(new CheckTypes.Check_Error() { PositiveOutcomeResult = CheckOutcome.TestCasePassed } );
        }
        
        public TestCase(TestCase copyFrom)
        {
        	// Update sets IsDirty, so a copy starts dirty; no handler can be attached yet, so no
        	// event fires.
        	Update(copyFrom);
        }
        
        public TestCase(XmlNode xml)
        {
           	Key = xml.GetString("Key");
           	Name = xml.GetString("Name");
            Description = xml.GetString("Description");
            SQLScript = xml.GetString("SQLScript");
            // Without a ResultChecks node the list stays empty, with no default error check as the
            // parameterless constructor adds.
            Checks = new List<TestResultCheck>();
            
            XmlNode checksNode = xml.SelectSingleNode("ResultChecks");
            if(checksNode != null)
            {
	            foreach(XmlNode n in checksNode.ChildNodes)
	            {
	            	TestResultCheck result = TestResultCheck.LoadFromXml(n);
	            	Checks.Add(result);
	            }
            }
            // Assigning the field, not the property, keeps the loaded case clean without raising
            // OnChanged.
            this.isDirty = false;
        }
        
        public void SaveToXmlFile(XmlWriter writer, String elementName)
        {
        	writer.WriteStartElement(elementName);
        	writer.SaveStringValue("Key", Key);
        	writer.SaveStringValue("Name", Name);
        	writer.SaveStringValue("Description", Description);
        	writer.SaveStringValue("SQLScript", SQLScript);
        	
        	writer.WriteStartElement("ResultChecks");
        	foreach(TestResultCheck t in Checks)
        	{
        		t.SaveToXmlFile(writer, "Check");
        	}
        	writer.WriteEndElement();

        	writer.WriteEndElement();
        }

		public void Update(TestCase copyFrom)
		{
			Key = copyFrom.Key;
			Name = copyFrom.Name;
			Description = copyFrom.Description;
			SQLScript = copyFrom.SQLScript;
			// A fresh list means adding or removing checks on one case leaves the other case's
			// list unchanged.
			Checks = new List<TestResultCheck>();
			foreach(var check in copyFrom.Checks)
			{
				var c = TestResultCheck.CopyFrom(check);
				Checks.Add(c);
			}
			// This goes through the property, so OnChanged fires when the case was clean before.
			this.IsDirty = true;
		}
    }
}
