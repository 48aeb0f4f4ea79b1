/*
 * Saves and restores a list of node names as NodeList.xml in the application data folder.
 * WriteNodeList writes a project element holding a nodes element, with one node element per name,
 * each wrapping a name child. ReadNodeList puts the text of every child of any top-level nodes
 * element back into the caller's list. Both return false rather than throwing when an error
 * occurs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using VWF;

namespace zenvoLin.Utility
{
    // Information about the network node list is saved in the UserSettings folder
    // as NodeList.xml
    public static class ProjectNodes
    {
        private const string fileName = "NodeList.xml";

        public static bool WriteNodeList(List<string> nodes)
        {
            bool success = true;
            string appDataLocation = ZenvolinDataConst.ZenvolinAppDataLocation;
            try
            {
                //Write the node lists
                using (XmlTextWriter writerNodeList = new XmlTextWriter(string.Format("{0}{1}{2}", appDataLocation, Path.DirectorySeparatorChar, fileName), Encoding.UTF8))
                {
                    writerNodeList.WriteStartDocument();
                    writerNodeList.Formatting = Formatting.Indented;
                    writerNodeList.Indentation = 2;
                    writerNodeList.WriteStartElement("project");

                    writerNodeList.WriteStartElement("nodes");
                    foreach(string s in nodes)
                    {
                        writerNodeList.WriteStartElement("node");
                        writerNodeList.WriteElementString("name", s);
                        writerNodeList.WriteEndElement();
                    }
                    writerNodeList.WriteEndElement();

                    writerNodeList.WriteEndElement();
                    writerNodeList.WriteEndDocument();
                }
            }
            catch (System.Exception)
            {
                // Any exception, such as a missing folder or a null list, is reported only through
                // this false result.
                success = false;
            }
            return success;
        }



        public static bool ReadNodeList(ref List<string> nodes)
        {
            bool success = true;

            string appDataLocation = ZenvolinDataConst.ZenvolinAppDataLocation;
            string filePath = string.Format("{0}{1}{2}", appDataLocation, Path.DirectorySeparatorChar, fileName);

            // The list is emptied first. A missing file therefore returns true with an empty list,
            // while a failed load returns false and keeps any names added before the error.
            nodes.Clear();
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources such as a DTD are not fetched while loading.
            doc.XmlResolver = null;

            if(File.Exists(filePath))
            {
                try
                {
                    doc.Load(filePath);

                    foreach (XmlNode childNode in doc.DocumentElement.ChildNodes)
                    {
                        if (childNode.Name.Equals("nodes", StringComparison.OrdinalIgnoreCase))
                        {
                            foreach( XmlNode subNode in childNode )
                            {
                                // InnerText joins all text beneath the node, so a node holding a
                                // single name child gives just that name.
                                nodes.Add(subNode.InnerText);
                            }
                        }
                    }
                }
                catch( Exception )
                {
                    return false;
                }
            }
            return success;
        }
    }
}
