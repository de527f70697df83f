/*
 * Iterates alphabetically over the names of all normals found in a list of cached resource bundle
 * files, and looks up a normal's content by name. reset must be called before the other methods.
 * Its first call opens each bundle file and records, for each normal name, the reader and content
 * access key. It then sorts the names. When several bundles contain the same name, the one later
 * in the given order wins.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using AnyModalCds;
using DradeRo;

namespace DradaTec {
  public class ResourceBundleNormalIterator : NormalIterator {
    private ResourceBundleCache normalCache_;
    private BundleDescriptor [] orderedBundles_;
    private ArrayList normalNames_;
    private int normalX_;
    private Hashtable normalName2location_;

    public ResourceBundleNormalIterator(ResourceBundleCache normalCache, BundleDescriptor [] orderedBundles) {
      normalCache_=normalCache;
      orderedBundles_=orderedBundles;
    }

    public void reset() {
      if (normalNames_==null) {
        normalName2location_=new Hashtable();
        for (int i=0; i!=orderedBundles_.Length; i++) {
          BundleDescriptor bd=orderedBundles_[i];
          // Streams are not closed here because the stored readers are used later for content
          // lookups.
          Stream resourceBundleInputStream=new FileStream(normalCache_.getCacheFileName(bd.objectId), FileMode.Open, FileAccess.Read);
          NormalBundleReader rbr=new NormalBundleReader(resourceBundleInputStream);
          while (rbr.hasNormal()) {
            string normalName=rbr.getNormalName();
            string contentAccessKey=rbr.getContentAccessKey();
            normalName2location_[normalName]=new NormalLocation(rbr, contentAccessKey);
            rbr.nextNormal();
          }
        }
        normalNames_=new ArrayList(normalName2location_.Keys);
        normalNames_.Sort();
      }
      // Later resets reuse the index built on the first call and only rewind the position.
      normalX_=0;
    }

    public void nextNormal() {
      // Stops at the end, so repeated calls past the last name are harmless.
      if (normalX_<normalNames_.Count)
        normalX_++;
    }

    public bool hasNormal() {
      return normalX_<normalNames_.Count;
    }

    public string getName() {
      if (!hasNormal())
        throw new Exception("!hasNormal()");
      return (string) normalNames_[normalX_];
    }

    public XmlNode getNormalNodeForName(string name) {
      // A name that was never indexed yields a null location, and the next line then throws.
      NormalLocation loc=(NormalLocation) normalName2location_[name];
      return loc.normalReader.getNormalContent(loc.contentAccessKey);
    }
    
  }

  /// <summary>
  /// Pairs a bundle reader with the key that fetches one normal's content from it.
  /// </summary>
  class NormalLocation {
    public NormalBundleReader normalReader;
    public string contentAccessKey;
    
    public NormalLocation(NormalBundleReader r, string k) {
      normalReader=r;
      contentAccessKey=k;
    }
  }
}
