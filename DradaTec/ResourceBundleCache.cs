/*
 * Maps object ids to file paths under a resourceCache folder in the executable's directory, with
 * one instance per cache name shared through a static table. getCacheFileName refreshes the
 * timestamp of files that already exist, which keeps them from eraseOldEntries, which deletes
 * files not written for more than 14 days and removes the directories that become empty.
 */
using System;
using System.Collections;
using System.IO;
using AnyModalCds;
using DradeRo;

namespace DradaTec
{
	public class ResourceBundleCache
	{
		private static Hashtable cacheName2singleton_ = new Hashtable();
		
		string cacheName_;
		
		public static ResourceBundleCache getInstance(string cacheName)
		{
			// Repeated calls with the same name return the same instance, and an instance is
			// created on first request.
			if (cacheName2singleton_.Contains(cacheName))
			{
				return (ResourceBundleCache)cacheName2singleton_[cacheName];
			}
			ResourceBundleCache result = new ResourceBundleCache(cacheName);
			cacheName2singleton_[cacheName] = result;
			return result;
		}
		
		public static void eraseOldEntries()
		{
			ArrayList fileNames = Util.listFilesRec(getCacheFileRoot(), null);
			foreach (String fileName in fileNames)
			{
				try
				{
					DirectoryInfo di = new DirectoryInfo(fileName);
					if (!di.Exists)
					{
						di = null;
						// This is a regular file
						FileInfo fi = new FileInfo(fileName);
						TimeSpan age = DateTime.Now - fi.LastWriteTime;
						// For example, a file last written 15 days ago is deleted, and its parent
						// directory is then removed if nothing else remains in it.
						if (age.TotalDays > 14)
						{
							DeleteFileIfExists(fileName);
							di = fi.Directory;
						}
					}
					// This might be a directory, and we delete it if it's empty.
					if (di != null && isEmpty(di))
					{
						// Delete(false) refuses non-empty directories; any error is logged and the
						// loop moves on to the next entry.
						di.Delete(false);
					}
				}
				catch (Exception e)
				{
					Logging.writeLogLine(e);
				}
			}
		}
		
		// Does NOT check whether for readable directory.
		private static bool isEmpty(DirectoryInfo directoryInfo)
		{
			return directoryInfo.GetFileSystemInfos().Length == 0;
		}
		
		private ResourceBundleCache(string cacheName)
		{
			cacheName_ = cacheName;
		}
		
		public bool hasCachedFile(ObjectId oid)
		{
			return File.Exists(getCacheFileName(oid));
		}
		
		public string getCacheFileName(ObjectId oid)
		{
			// For example, cache "normals" gives <exe dir>/resourceCache/normals/ followed by the
			// id's string form.
			string result = getCacheFileRoot() + cacheName_ + "/" + Util.cdsObjectId2string(oid);
			FileInfo fileInfo = new FileInfo(result);
			if (fileInfo.Exists)
			{
				try
				{
					fileInfo.LastWriteTime = System.DateTime.Now;
				}
				catch (Exception e)
				{
					Logging.writeLogLine(e);
				}
			}
			return result;
		}

		private static string getCacheFileRoot()
		{
			return Util.getExeDir() + "/resourceCache/";
		}
		
		private static void DeleteFileIfExists(String file)
		{
			if (File.Exists(file))
			{
				File.Delete(file);
			}
		}
	}
}
