/*
 * Reads normals from a zip stream in which each entry's comment holds the normal's name. The
 * constructor indexes entries by name, and a cursor walks the name list through hasNormal,
 * nextNormal and getNormalName. getNormalContent unwraps the text of /normalText/content, parses
 * it as a second XML document, and requires its root element to be named normal.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace DradaTec
{
	public class NormalBundleReader
	{
		private ZipFile zipFile_;
		private Hashtable normalName2zipEntry_ = new Hashtable();
		private int normalNameX_;
		private ArrayList normalNames_;
		
		public NormalBundleReader(Stream stream)
		{
			zipFile_ = new ZipFile(stream);
			foreach (ZipEntry zipEntry in zipFile_)
			{
				// We're using the deprecated comment feature in Zipped 
				// entries to contain the name.
				string normalName = zipEntry.Comment;
				// Hashtable.Add throws on a duplicate name and on a null comment, so either aborts
				// construction of the reader.
				normalName2zipEntry_.Add(normalName, zipEntry);
			}
			normalNameX_ = 0;
			// Names follow Hashtable key order, not the order of entries in the zip.
			normalNames_ = new ArrayList(normalName2zipEntry_.Keys);
		}
		
		public void close()
		{
			zipFile_.Close();
		}
		
		public bool hasNormal()
		{
			return normalNameX_ < normalNames_.Count;
		}

		public void nextNormal()
		{
			if (hasNormal()) normalNameX_++;
		}
		
		public string getNormalName()
		{
			// Throws once the cursor has passed the last name, so hasNormal must be checked first.
			return (string)normalNames_[normalNameX_];
		}

		public string getContentAccessKey()
		{
			return getNormalName();
		}
		
		public XmlNode getNormalContent(string contentAccessKey)
		{
			ZipEntry zipEntry = (ZipEntry)normalName2zipEntry_[contentAccessKey];
			Stream stream = zipFile_.GetInputStream(zipEntry);
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.PreserveWhitespace = true;
			using (stream) {
				doc.Load(stream);
			}
			XmlNode contentNode = doc.SelectSingleNode("/normalText/content");
			if (contentNode == null)
			{
				throw new Exception("missing /normalText/content");
			}
			doc = new XmlDocument();
			doc.XmlResolver = null;
			// The content element's text is itself an XML document, so it is parsed again to
			// obtain the normal element.
			doc.LoadXml(contentNode.InnerText);
			XmlNode normalNode = doc.DocumentElement;
			if (normalNode == null || normalNode.Name != "normal")
			{
				throw new Exception("unexpected /normalText/content format");
			}
			return normalNode;
		}
	}
}
