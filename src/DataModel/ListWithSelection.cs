/*
 * Keeps a list of previously used string values plus the current choice, and round-trips both
 * through XML. Assigning a non-empty SelectedItem also adds it to Items when absent. Save writes
 * an element holding an Items child with one Item per entry and an optional Selected child. Load
 * reads that shape, merges items without duplicates, sorts them, then restores the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Syteto.SQLTester.DataModel
{
    public class ListWithSelection
    {
        public List<String> Items { get; set; }
        private String selected;

        public ListWithSelection()
        {
        	Items = new List<string>();
        }

        public String SelectedItem 
        { 
        	get { return selected; } 
        	set { 
        			selected = value; 
        			// A null or empty selection is stored but never added to Items.
        			if(!String.IsNullOrEmpty(selected) && !Items.Contains(selected))
        				{
        					Items.Add(selected);
        				}
        		}
        }

        public void Save(XmlWriter writer, String elementName)
        {
        	writer.WriteStartElement(elementName);
        	writer.WriteStartElement("Items");
        	foreach(String itm in Items)
	        { writer.WriteElementString ("Item", itm); }
    		writer.WriteEndElement();
        	// An empty selection writes no Selected element, so a later Load leaves SelectedItem
        	// as it was.
        	if(!String.IsNullOrEmpty(SelectedItem))
        	{ writer.WriteElementString ("Selected", SelectedItem); }
        	writer.WriteEndElement();
        }
        
        public void Load(XmlNode xml, String elementName)
        {
        	// Only the first element with this name is read.
        	XmlNodeList nodes = xml.SelectNodes(elementName);
        	if(nodes == null || nodes.Count < 1) { return; }
        	XmlNode mainNode = nodes[0];
        	XmlNodeList itemsNodes = mainNode.SelectNodes("Items");
        	if(itemsNodes != null && itemsNodes.Count > 0)
        	{
        		XmlNode itemsNode = itemsNodes[0];
        		// Every child's InnerText is taken, whatever the child element is named.
        		foreach(XmlNode node in itemsNode.ChildNodes)
        		{
        			String item = node.InnerText;
        			if(!Items.Contains(item))
        			{ Items.Add(item); }
        		}
        	}
        	// Sorting runs before the selection is restored, so a selected value missing from
        	// Items is appended after the sort and ends up last.
        	Items.Sort();
        	XmlNodeList selectedNodes = mainNode.SelectNodes("Selected");
        	if(selectedNodes != null && selectedNodes.Count > 0)
        	{ SelectedItem = selectedNodes[0].InnerText; }
        }
    }
}
