/*
 * Reads and writes a flat settings file: a configuration root whose add children each carry a key
 * and a value attribute. load throws on any other root or child name, and an add element without
 * one of the two attributes fails on the null attribute lookup.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace Communicator2 {
    public class Config {

        // matching method to save(..) below
        public static NameValueCollection load(string xmlFileName) {
            XmlDocument doc = new XmlDocument();
			doc.Load(xmlFileName);

			if (doc.DocumentElement.Name != "configuration") { throw new Exception("corrupt config file"); }

			NameValueCollection nv = new NameValueCollection();
			for(XmlNode node = doc.DocumentElement.FirstChild;
				node != null; node=node.NextSibling) {
				if (node.Name != "add") { throw new Exception("corrupt config file"); }
				// NameValueCollection keeps a repeated key as extra values, and save writes them
				// joined: two add elements for key a with 1 and 2 come back as one element whose
				// value is 1,2.
				nv.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
			}

			return nv;
        }

        // matching method to load(..) above
        public static void save(string xmlFileName, NameValueCollection map) {
            XmlDocument doc = new XmlDocument();
			XmlNode root = doc.CreateElement("configuration");
			doc.AppendChild(root);
			foreach(string key in map.AllKeys) {
				XmlNode el = doc.CreateElement("add");
				XmlAttribute attr = doc.CreateAttribute("key");
				attr.Value = key;
				el.Attributes.Append(attr);
				attr = doc.CreateAttribute("value");
				attr.Value = map[key];
				el.Attributes.Append(attr);
				root.AppendChild(el);
			}
			doc.Save(xmlFileName);
        }
    }
}
