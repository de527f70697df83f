/*
 * Walks, in sorted order, the .xml files of a customer's normals directory beside the executable,
 * and loads the normal element of one of them by name. reset must be called before hasNormal,
 * nextNormal or getName, because it builds the file list those methods read. The list is built on
 * the first reset and kept for later ones, which only rewind the cursor.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using DradeRo;

namespace DradaTec
{
	public class LegacyDirectoryNormalIterator : NormalIterator {
		public LegacyDirectoryNormalIterator(string customerName) {
			customerName_ = customerName;
		}

		public void reset() {
			if (sortedFileNames == null) {
				string [] fileNames = Directory.GetFiles(Util.getExeDir(), "normals_"+customerName_+"/*.xml");
				sortedFileNames = new ArrayList(fileNames);
				sortedFileNames.Sort();
			}

			sortedFileNameX = 0;
		}

		public void nextNormal() {
			if (sortedFileNameX < sortedFileNames.Count) {
				sortedFileNameX++;
			}
		}

		public bool hasNormal() {
			// The cursor stops at Count, because nextNormal never moves it further, so this turns
			// false at the end and stays false until reset.
			return sortedFileNameX < sortedFileNames.Count;
		}

		public string getName() {
			if (!hasNormal()) throw new Exception("!hasNormal()");
			string absoluteFileName = (string)sortedFileNames[sortedFileNameX];
			string name = getFileNameWithoutExtension(absoluteFileName);
			return name;
		}

		public XmlNode getNormalNodeForName(string name) {
			String fileName = Util.getExeDir()+"/normals_"+customerName_+"/"+name+".xml";
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.PreserveWhitespace = true;
			doc.Load(fileName);
			doc.DocumentElement.GetAttribute("id");
			// A file whose root is not normals with a template/normal child is rejected with an
			// exception.
			XmlNode normal = doc.SelectSingleNode("/normals/template/normal");
			if (normal != null) return normal;

			throw new Exception("illegal normal format: "+fileName);
		}

		/// <summary>
		/// Cuts only at the last dot: 'chest.v2.xml' gives 'chest.v2', and a name with no dot comes
		/// back unchanged.
		/// </summary>
		private static string getFileNameWithoutExtension(string fileName) {
			String name = new FileInfo(fileName).Name;
			int index = name.LastIndexOf('.');
			if (index != -1) return name.Substring(0, index);
			return name;
		}

		private readonly string customerName_;
		private ArrayList sortedFileNames;
		private int sortedFileNameX;
	}
}
