/*
 * Merges the related entities of several resource bundles into one stream ordered by last name.
 * Each bundle's cached zip is converted once into a fast-access file in the providers_fastAccess
 * cache. The iterator then opens one RelatedEntityFastAccessReader per bundle and repeatedly hands
 * out the smallest current head. RelatedEntityBundleReader feeds that conversion: it streams the
 * zip's first entry as <relatedEntities> XML into an in-memory list sorted by last name.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using DradeRo;
using AnyModalCds;

namespace DradaTec
{
	public class ResourceBundleRelatedEntityIterator : RelatedEntityIterator {
		public ResourceBundleRelatedEntityIterator(ResourceBundleCache entityCache, BundleDescriptor[] orderedBundles) {
			entityCache_ = entityCache;
			orderedBundles_ = orderedBundles;
		}

		public void reset() {
			// Closing and dropping the readers makes the next nextEntity reopen every bundle from
			// its first entity.
			if (readers_ != null) {
				foreach (RelatedEntityReader reader in readers_) {
					// The slots from a bundle that failed to open on are still empty.
					if (reader != null) reader.close();
				}
			}
			readers_ = null;
		}

		/// <summary>
		/// Readers are opened lazily here on the first call after construction or reset; callers
		/// then keep calling until null comes back.
		/// </summary>
		public RelatedEntityFields nextEntity() {
			if (readers_ == null) {
				readers_ = new RelatedEntityReader[orderedBundles_.Length];
				try {
					for (int i = 0; i != orderedBundles_.Length; ++i) {
						BundleDescriptor bundle = orderedBundles_[i];

						// The fast-access cache is fetched on first use and kept for the life of
						// the iterator.
						if (fastAccessCache_ == null) {
							fastAccessCache_ = ResourceBundleCache.getInstance("providers_fastAccess");
						}

						string cachedFileName = entityCache_.getCacheFileName(bundle.objectId);
						string fastAccessFileName = fastAccessCache_.getCacheFileName(bundle.objectId);
						// The fast-access file is built only when missing. It is written under a
						// .tmp name and moved into place afterwards, so an interrupted build never
						// leaves a partial file under the final name for a later run to open as
						// complete.
						if (!File.Exists(fastAccessFileName)) {
							using (Stream zipFile = new FileStream(cachedFileName, FileMode.Open, FileAccess.Read)) {
								RelatedEntityBundleReader slowBundle = new RelatedEntityBundleReader(zipFile);
								string fastAccessTmpFileName = fastAccessFileName+".tmp";
								Util.createParentDirs(fastAccessTmpFileName);
								using (FileStream fastAccessTmpFile = new FileStream(fastAccessTmpFileName, FileMode.Create, FileAccess.Write)) {
									RelatedEntityFastAccessReader.writeFastAccessStream(fastAccessTmpFile, slowBundle);
								}
								// File.Move fails when the destination exists, so any existing
								// target is deleted first.
								File.Delete(fastAccessFileName);
								File.Move(fastAccessTmpFileName, fastAccessFileName);
							}
						}

						FileStream fileStream = new FileStream(fastAccessFileName, FileMode.Open, FileAccess.Read);
						readers_[i] = new RelatedEntityFastAccessReader(fileStream);
					}
				} catch (Exception) {
					// A bundle that cannot be built or opened closes the readers opened before it, and
					// the next call starts over.
					reset();
					throw;
				}
			}

			// A k-way merge step returns the current head, across all readers, that sorts first
			// under SortRelatedEntityFieldsByLastName, and then advances that head's reader. Ties
			// go to the lower index, because only a strictly smaller entity replaces the current
			// pick, so earlier bundles in orderedBundles win on equal names. The result is in
			// merged order only if each reader yields its entities in that same order.
			RelatedEntityFields smallestEntity = null;
			int smallestX = -1;
			for (int i = 0; i != readers_.Length; ++i) {
        		    RelatedEntityFields entity = readers_[i].getEntity();
        		    if (entity != null) {
        		        if (smallestEntity == null || SortRelatedEntityFieldsByLastName.Compare(entity, smallestEntity) < 0) {
        		            smallestX = i;
        		            smallestEntity = entity;
        		        }
        		    }
            }
            // Say readers 0, 1 and 2 have the heads Baker, an exhausted reader, and Adams: reader
            // 2 is advanced and Adams is returned. When every head is null, all readers are closed
            // and null is returned.
            if (smallestEntity != null) {
            	readers_[smallestX].nextEntity();
            } else {
            	foreach (RelatedEntityReader reader in readers_) {
            		reader.close();
            	}
            }
            return smallestEntity;
		}

		private readonly ResourceBundleCache entityCache_;
		private ResourceBundleCache fastAccessCache_;
		private readonly BundleDescriptor[] orderedBundles_;

		/// <summary>
		/// One reader per entry of orderedBundles, at the same index; null until the first
		/// nextEntity call and again after reset.
		/// </summary>
		private RelatedEntityReader[] readers_;
	}

	public class RelatedEntityBundleReader : RelatedEntityReader {
		public RelatedEntityBundleReader(Stream stream) {
			// Only the zip's first entry is read; a zip with no entries is rejected with an
			// exception.
			ZipInputStream zipStream = new ZipInputStream(stream);
			ZipEntry zipEntry = zipStream.GetNextEntry();
			if (zipEntry == null) throw new Exception("no zip entries in resource file");
			//read fast:
			readRelatedEntityFieldsFast(zipStream);
			// Sorting after loading hands the entities out in SortRelatedEntityFieldsByLastName
			// order, the same comparison the merge uses.
			relatedEntityFields_.Sort(new SortRelatedEntityFieldsByLastName());
		}

		/// <summary>
		/// DOM-based reading of the same layout: the whole document is loaded, and the zip stream
		/// closed, before its child nodes are turned into fields.
		/// </summary>
		private void readRelatedEntityFieldsSlow(Stream zipStream) {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.PreserveWhitespace = false;
			doc.Load(zipStream); //OutOfMemory?!
			XmlNode relatedEntities = doc.DocumentElement;
			if (relatedEntities.Name != "relatedEntities") {
				throw new Exception("expected <relatedEntities>");
			}
			XmlNode relatedEntity = relatedEntities.FirstChild;
			zipStream.Close(); //document is finished reading
			
			relatedEntityFields_.Capacity = relatedEntities.ChildNodes.Count;
			for (; relatedEntity != null; relatedEntity = relatedEntity.NextSibling) {
				relatedEntityFields_.Add(readEntityXml(relatedEntity));
			}
		}

		/// <summary>
		/// Streams the entries with XmlTextReader instead of building a DOM; the loop stops at the
		/// first node that is not a start element, normally the closing relatedEntities tag.
		/// </summary>
		private void readRelatedEntityFieldsFast(Stream zipStream) {
			XmlTextReader textReader = new XmlTextReader(zipStream);
			textReader.XmlResolver = null;
			XmlReader xmlReader = textReader;
			xmlReader.ReadStartElement("relatedEntities");
			while (xmlReader.IsStartElement()) {
				relatedEntityFields_.Add(readRelatedEntityNode(xmlReader));
			}
		}

		/// <summary>
		/// Every field starts as an empty string, so an entity that lacks objectId, name or address
		/// still yields non-null values. Unknown child elements and empty ones are skipped at every
		/// level.
		/// </summary>
		private RelatedEntityFields readRelatedEntityNode(XmlReader xmlReader) {
			RelatedEntityFields fields = new RelatedEntityFields();
			fields.Suffix = fields.First = fields.Last = "";
			fields.address = "";
			fields.objectId = "";
			xmlReader.ReadStartElement("relatedEntity");
			while (xmlReader.IsStartElement()) {
				if (isNonEmptyStartElement(xmlReader, "objectId")) {
					string root = null;
					string extension = null;
					xmlReader.ReadStartElement("objectId");
					while (xmlReader.IsStartElement()) {
						if (isNonEmptyStartElement(xmlReader, "root")) {
							xmlReader.ReadStartElement("root");
							root = xmlReader.ReadString().Trim();
							// ReadString returns the element's text and leaves the reader on its
							// end tag, which Skip then consumes.
							xmlReader.Skip();
						}
						else if (isNonEmptyStartElement(xmlReader, "extension")) {
							xmlReader.ReadStartElement("extension");
							extension = xmlReader.ReadString().Trim();
							xmlReader.Skip();
						}
						else {
							xmlReader.Skip();
						}
					}
					xmlReader.ReadEndElement();
					
					// objectId is set only when both root and extension were read; otherwise it
					// stays empty.
					if (root != null && extension != null) {
						ObjectId objectId = new ObjectId();
						objectId.root = root;
						objectId.extension = extension;
						fields.objectId = Util.cdsObjectId2string(objectId);
					}
				}
				else if (isNonEmptyStartElement(xmlReader, "name")) {
					xmlReader.ReadStartElement("name");
					while (xmlReader.IsStartElement()) {
						if (isNonEmptyStartElement(xmlReader, "names")) {
							StringWriter lastName = new StringWriter();
							StringWriter firstName = new StringWriter();
							StringWriter suffixName = new StringWriter();

							// Name parts are written into the current target writer, joined by
							// single spaces. Parts before any FAM or SFX part go to lastName; a
							// FAM part switches to firstName and an SFX part to suffixName, and
							// later parts of any other type keep going to that writer. For
							// example, GIV Ann, GIV B, FAM Lee, SFX Jr gives First 'Ann B', Last
							// 'Lee', Suffix 'Jr'. FAM Lee, GIV Ann gives First '' and Last 'Lee
							// Ann'.
							StringWriter targetWriter = lastName;
							bool firstPart = true;

							xmlReader.ReadStartElement("names");
							while (xmlReader.IsStartElement()) {
								if (isNonEmptyStartElement(xmlReader, "entityNamePart")) {
									string text = null;
									string partType = null;
									xmlReader.ReadStartElement("entityNamePart");
									while (xmlReader.IsStartElement()) {
										if (isNonEmptyStartElement(xmlReader, "text")) {
											xmlReader.ReadStartElement("text");
											text = xmlReader.ReadString().Trim();
											xmlReader.Skip();
										}
										else if (isNonEmptyStartElement(xmlReader, "partType")) {
											xmlReader.ReadStartElement("partType");
											partType = xmlReader.ReadString().Trim();
											xmlReader.Skip();
										}
										else {
											xmlReader.Skip();
										}
									}
									xmlReader.ReadEndElement();
									
									if (partType != null && text != null) {
										if (partType == "SFX") {
											targetWriter = suffixName;
											firstPart = true;
										} else if (partType == "FAM") {
											targetWriter = firstName;
											firstPart = true;
										}
										// An empty text still switches the target and restarts the
										// spacing, but writes nothing.
										if (text.Length > 0) {
											if (!firstPart) targetWriter.Write(" ");
											firstPart = false;
											targetWriter.Write(text);
										}
									}
								}
								else {
									xmlReader.Skip();
								}
							}
							xmlReader.ReadEndElement();

							fields.First = lastName.ToString(); //yip ... lastName_ is actually the first name, in the provider model ..; need to clean up what we call a name.
							fields.Last = firstName.ToString();
							fields.Suffix = suffixName.ToString();
						}
						else {
							xmlReader.Skip();
						}
					}
					xmlReader.ReadEndElement();
				}
				else if (isNonEmptyStartElement(xmlReader, "address")) {
					// Address parts are joined with ', ' in document order. Their parttype element
					// must be present but its value is not used, and it is lowercase here, unlike
					// partType in names; XML names are case-sensitive. Parts '1 Main St', '' and
					// 'Springfield' give '1 Main St, Springfield'.
					StringWriter addr = new StringWriter();
					bool addrFirstPart = true;
					xmlReader.ReadStartElement("address");
					while (xmlReader.IsStartElement()) {
						if (isNonEmptyStartElement(xmlReader, "address")) {
							xmlReader.ReadStartElement("address");
							while (xmlReader.IsStartElement()) {
								if (isNonEmptyStartElement(xmlReader, "addresspart")) {
									string text = null;
									string partType = null;
									xmlReader.ReadStartElement("addresspart");
									while (xmlReader.IsStartElement()) {
										if (isNonEmptyStartElement(xmlReader, "text")) {
											xmlReader.ReadStartElement("text");
											text = xmlReader.ReadString().Trim();
											xmlReader.Skip();
										}
										else if (isNonEmptyStartElement(xmlReader, "parttype")) {
											xmlReader.ReadStartElement("parttype");
											partType = xmlReader.ReadString().Trim();
											xmlReader.Skip();
										}
										else {
											xmlReader.Skip();
										}
									}
									xmlReader.ReadEndElement();
									
									if (partType != null && text != null) {
										if (text.Length > 0) {
											if (!addrFirstPart) addr.Write(", ");
											addrFirstPart = false;
											addr.Write(text);
										}
									}
								}
								else {
									xmlReader.Skip();
								}
							}
							xmlReader.ReadEndElement();
						}
						else {
							xmlReader.Skip();
						}
					}
					xmlReader.ReadEndElement();
					fields.address = addr.ToString();
				}
				else {
					xmlReader.Skip();
				}
			}
			xmlReader.ReadEndElement();

			return fields;
		}

		/// <summary>
		/// An empty element such as &lt;objectId/&gt; has no content or end tag. ReadStartElement,
		/// the child loop and ReadEndElement would therefore read past it into its siblings and its
		/// parent's end tag, so this check sends such elements to Skip instead.
		/// </summary>
		private static bool isNonEmptyStartElement(XmlReader reader, string name) {
			return reader.IsStartElement(name) && !reader.IsEmptyElement;
		}

		/// <summary>
		/// Drops the list; getEntity and nextEntity both read it, so they need a reader that has
		/// not been closed.
		/// </summary>
		public void close() {
			relatedEntityFields_ = null;
		}

		public RelatedEntityFields getEntity() {
			// Returns null once the cursor reaches the end; nextEntity never moves the cursor past
			// Count.
			if (relatedEntityX_ >= relatedEntityFields_.Count) return null;
			return (RelatedEntityFields)relatedEntityFields_[relatedEntityX_];
		}

		public void nextEntity() {
			if (relatedEntityX_ < relatedEntityFields_.Count) relatedEntityX_++;
		}


		/// <summary>
		/// DOM counterpart of readRelatedEntityNode with the same name and address rules. Here
		/// objectId is not assigned when root or extension is missing, while address and the name
		/// fields fall back to empty strings.
		/// </summary>
		private RelatedEntityFields readEntityXml(XmlNode relatedEntity) {
			RelatedEntityFields fields = new RelatedEntityFields();

			XmlNode objectIdNode = relatedEntity.SelectSingleNode("objectId");
			if (objectIdNode != null) {
				XmlNode rootNode = objectIdNode.SelectSingleNode("root");
				XmlNode extensionNode = objectIdNode.SelectSingleNode("extension");
				if (rootNode != null && extensionNode != null) {
					ObjectId objectId = new ObjectId();
					objectId.root = rootNode.InnerText.Trim();
					objectId.extension = extensionNode.InnerText.Trim();
					fields.objectId = Util.cdsObjectId2string(objectId);
				}
			}
			XmlNode addressNode = relatedEntity.SelectSingleNode("address/address");
			if (addressNode != null) {
				StringWriter writer = new StringWriter();
				bool first = true;
				// Only direct addresspart children of address/address count, and InnerText takes
				// all the text below each text element.
				foreach (XmlNode node in addressNode.ChildNodes) {
					if (node.Name == "addresspart") {
						XmlNode partTypeNode = node.SelectSingleNode("parttype");
						if (partTypeNode != null) {
							XmlNode textNode = node.SelectSingleNode("text");
							if (textNode != null) {
								String text = textNode.InnerText.Trim();
								if (text.Length > 0) {
									if (!first) writer.Write(", ");
									first = false;
									writer.Write(text);
								}
							}
						}
					}
				}
				fields.address = writer.ToString();
			}
			if (fields.address == null) {
				fields.address = "";
			}
			XmlNode namesNode = relatedEntity.SelectSingleNode("name/names");
			if (namesNode != null) {
				StringWriter lastName = new StringWriter();
				StringWriter firstName = new StringWriter();
				StringWriter suffixName = new StringWriter();

				StringWriter targetWriter = lastName;
				bool firstPart = true;

				foreach (XmlNode namePart in namesNode.ChildNodes) {
					if (namePart.Name == "entityNamePart") {
						XmlNode textNode = namePart.SelectSingleNode("text");
						XmlNode partTypeNode = namePart.SelectSingleNode("partType");
						if (partTypeNode != null && textNode != null) {
							String text = textNode.InnerText.Trim();
							String partType = partTypeNode.InnerText.Trim();
							if (partType == "SFX") {
								targetWriter = suffixName;
								firstPart = true;
							} else if (partType == "FAM") {
								targetWriter = firstName;
								firstPart = true;
							}
							if (text.Length > 0) {
								if (!firstPart) targetWriter.Write(" ");
								firstPart = false;
								targetWriter.Write(text);
							}
						}
					}
				}
				fields.First = lastName.ToString(); //yip ... lastName_ is actually the first name, in the provider model ..; need to clean up what we call a name.
				fields.Last = firstName.ToString();
				fields.Suffix = suffixName.ToString();
			}
			else {
				fields.Suffix = fields.First = fields.Last = "";
			}

			relatedEntity = relatedEntity.NextSibling;

			return fields;
		}

		private int relatedEntityX_;
		private ArrayList relatedEntityFields_ = new ArrayList();
	}
}
