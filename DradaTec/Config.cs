/*
 * Reads and writes a flat key/value configuration stored as XML. The root element is
 * configuration, and each child is an add element carrying key and value attributes.
 */
using System;
using System.Xml;

namespace DradaTec {
	public class Config {
		public static System.Collections.Specialized.NameValueCollection load(string xmlFileName) {
			XmlDocument fileDoc=new XmlDocument();
			// A null resolver keeps Load from fetching external resources such as DTDs.
			fileDoc.XmlResolver=null;
			fileDoc.Load(xmlFileName);

			if (fileDoc.DocumentElement.Name!="configuration")
				throw new Exception("corrupt config file");

			System.Collections.Specialized.NameValueCollection map=new System.Collections.Specialized.NameValueCollection();
			// Any child that is not an add element, including an XML comment, makes the file count
			// as corrupt.
			for (XmlNode e=fileDoc.DocumentElement.FirstChild; e!=null; e=e.NextSibling) {
				if (e.Name!="add")
					throw new Exception("corrupt config file");
				// An add element missing key or value throws here. Repeated keys collect multiple
				// values under one key.
				map.Add(e.Attributes["key"].Value, e.Attributes["value"].Value);
			}
			return map;
		}

		public static void save(string xmlFileName, System.Collections.Specialized.NameValueCollection map) {
			XmlDocument fileDoc=new XmlDocument();
			XmlNode eConfig=fileDoc.CreateElement("configuration");
			fileDoc.AppendChild(eConfig);

			foreach (string key in map.AllKeys) {
				XmlNode eParam=fileDoc.CreateElement("add");
				XmlAttribute aParam=fileDoc.CreateAttribute("key");
				aParam.Value=key;
				eParam.Attributes.Append(aParam);

				aParam=fileDoc.CreateAttribute("value");
				// For a key holding several values, the indexer returns them joined by commas.
				aParam.Value=map[key];
				eParam.Attributes.Append(aParam);

				eConfig.AppendChild(eParam);
			}
			fileDoc.Save(xmlFileName);
		}
	}
}
