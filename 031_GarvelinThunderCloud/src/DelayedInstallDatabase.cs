/*
 * Keeps a list of DelayedInstall records in an XML file in the data directory, loaded once into a
 * DOM that a single lazily created instance shares. Each record is a child element of the root.
 * Insert and Remove change the DOM and then save the whole file at once, and lookups find a record
 * by its name attribute through an XPath query.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using PRITEDEX.Freedom.Settings;

namespace Garvelin.ThunderCloud
{
    internal class DelayedInstallDatabase
    {
		public string Filepath {  get; private set; }

        /// <summary>
        /// Creates the file with an empty root element when it is missing, so the Load below always
        /// has a document to read.
        /// </summary>
        private DelayedInstallDatabase(string filepath)
        {
            Filepath = filepath;
			if (!File.Exists(filepath))
			{
				var textwriter = new XmlTextWriter(Filepath, Encoding.UTF8);
				textwriter.WriteStartDocument();
				textwriter.WriteStartElement("root");
				textwriter.WriteEndElement();
				textwriter.Close();
			}
            _dom = new XmlDocument();
            _dom.Load(Filepath);
        }
        private static readonly object _lock = new object();

        private static volatile DelayedInstallDatabase _instance;

        public static DelayedInstallDatabase Instance
        {
            get
            {
                // Checked again inside the lock so that two threads which both saw null here do
                // not each build an instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DelayedInstallDatabase(Path.Combine(SystemSettings.Current.DataDirectory,
                                "delayedInstalls.xml"));
                        }
                    }
                }
                return _instance;
            }
        }

        public List<DelayedInstall> GetAll()
        {
            var delayedInstalls = new List<DelayedInstall>();
            foreach (XmlNode node in _dom.DocumentElement.ChildNodes)
                delayedInstalls.Add(XmlHelper.ConvertFromNode<DelayedInstall>(node));
            return delayedInstalls;
        }

        /// <summary>
        /// Returns true only when a record was appended and saved. Remove first drops one record
        /// with the same name, so inserting an existing name replaces it; if another record of that
        /// name still remains, Get finds it and nothing is added.
        /// </summary>
        public bool Insert(DelayedInstall install)
        {
            var retVal = false;
            Remove(install);
            if (Get(install.Name) == null)
            {
                var node = XmlHelper.ConvertToNode<DelayedInstall>(install);
                var importNode = _dom.ImportNode(node, true);
                if (_dom.DocumentElement != null)
                {
                    _dom.DocumentElement.AppendChild(importNode);
                    _dom.Save(Filepath);
                    retVal = true;
                }
            }
            return retVal;
        }

        public bool Remove(DelayedInstall install)
        {
            var retVal = false;
            if (_dom.DocumentElement != null)
            {
                var node = GetNode(_dom.DocumentElement, "DelayedInstall", "name", install.Name);
                if (node != null)
                {
                    _dom.DocumentElement.RemoveChild(node);
                    _dom.Save(Filepath);
                    retVal = true;
                }
            }
            return retVal;
        }

        private DelayedInstall Get(string name)
        {
            if (_dom.DocumentElement != null)
            {
                var node = GetNode(_dom.DocumentElement, "DelayedInstall", "name", name);
                if (node != null)
                    return XmlHelper.ConvertFromNode<DelayedInstall>(node);
            }
            return null;
        }


        private XmlNode GetNode(XmlElement root, string typeName, string attributeName, string value)
        {
            XmlNode retVal = null;
            if (root != null)
            {
                // For name "a.zip" the query is //DelayedInstall[@name='a.zip']; the leading //
                // searches the whole document.
                string xpath = string.Format("//{0}[@{1}={2}]", typeName, attributeName, ToXPathLiteral(value));
                retVal = root.SelectSingleNode(xpath);
            }
            return retVal;
        }

        private static string ToXPathLiteral(string value)
        {
            if (value == null)
                return "''";
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            // A value holding both quote kinds is split at each single quote, so a'b"c becomes
            // concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        private XmlDocument _dom;
    }
}
