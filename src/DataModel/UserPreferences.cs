/*
 * Holds the user's remembered connection choices (module, server, database name, login) and an
 * update-check flag, stored as XML under the roaming application-data folder. The constructor
 * creates the four lists and, when the file exists, fills each from its named child of the root
 * element through ListWithSelection.Load. Save rewrites the whole file with the same element
 * names, so the next construction reads it back.
 */
using System;
using System.Xml;
using System.IO;

namespace Syteto.SQLTester.DataModel
{
    public class UserPreferences
    {
        String fileName;

        public ListWithSelection DBModule { get; private set; }

        public ListWithSelection DBServer { get; private set; }

        public ListWithSelection DBName { get; private set; }

        public ListWithSelection DBLogin { get; private set; }
        
        public Boolean CheckForUpdates { get; set; }
        
        public UserPreferences()
        {
	        fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Syteto\\SqlScriptor.usr");
	                
	        DBModule = new ListWithSelection();
	        DBServer = new ListWithSelection();
	        DBName = new ListWithSelection();
	        DBLogin = new ListWithSelection();

	        if(System.IO.File.Exists(fileName))
	        {
		        XmlDocument doc = new XmlDocument();
		        // A null resolver stops the document from fetching external resources such as DTDs
		        // while loading.
		        doc.XmlResolver = null;
		        // A malformed file makes Load throw out of the constructor.
		        doc.Load(fileName);
		        XmlNode mainNode = doc.SelectSingleNode("Syteto.SqlScriptor.User.Preferences");
	        	if(mainNode != null)
	        	{	
					DBModule.Load(mainNode, "DBModule");
					DBServer.Load(mainNode, "DBServer");
					DBName.Load(mainNode, "DBName");
					DBLogin.Load(mainNode, "DBLogin");
					
					XmlNodeList chkForUpdates = mainNode.SelectNodes("CheckForUpdates");
					if(chkForUpdates != null && chkForUpdates.Count > 0)
					{
						// Only the text "true", in any letter case, gives true; any other text
						// gives false, and a missing element leaves the default false.
						CheckForUpdates = String.Equals(chkForUpdates[0].InnerText, "true", StringComparison.InvariantCultureIgnoreCase);
					}
	        	}
	        }
        }
        
        public void Save()
        {
        	// If the old file cannot be deleted, Save returns without writing anything.
        	if(System.IO.File.Exists(fileName))
        	{ 	try { System.IO.File.Delete(fileName); } catch { return; } }
        	
        	using(XmlWriter writer = XmlWriter.Create(fileName))
        	{
        		writer.WriteStartDocument();
        		writer.WriteStartElement("Syteto.SqlScriptor.User.Preferences");        	
				DBModule.Save(writer, "DBModule");
				DBServer.Save(writer, "DBServer");
				DBName.Save(writer, "DBName");
				DBLogin.Save(writer, "DBLogin");

				writer.WriteElementString("CheckForUpdates", CheckForUpdates ? "true" : "false");
        		
        		writer.WriteEndElement();
        		writer.WriteEndDocument();
        	}
        }
    }
}
