/*
 * Downloads a list of resource bundles into a ResourceBundleCache a piece at a time, so a caller
 * can spread the work over repeated downloadNextChunk calls. Between calls the caller can check
 * isDownloadComplete or call pauseDownload. Bundles already in the cache are skipped, and each
 * remaining one is fetched through a ReconnectingHttpDownloadStream. The finished data is saved
 * under the bundle's cache file name before the next bundle is started.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using ICSharpCode.SharpZipLib.Zip;
using DradeRo;
using AnyModalCds;

namespace DradaTec
{
	/**
	 * Downloads the given resource bundles one chunk at a time into a ResourceBundleCache.
	 */
	public class ResourceBundleStreamer {
		public ResourceBundleStreamer(string baseStreamingUrl, NetworkCredential credential, BundleDescriptor[] bundles, ResourceBundleCache cache) {
			baseStreamingUrl_ = baseStreamingUrl;
			credential_ = credential;
			bundles_ = bundles;
			cache_ = cache;
		}

		public ResourceBundleCache getCache() {
			return cache_;
		}

		public BundleDescriptor[] getBundleDescriptors() {
			return bundles_;
		}

		/// <summary>
		/// Each call skips any cached bundles, then downloads one chunk of the current bundle and
		/// returns. With bundles A (cached) and B, the first call skips A, opens a stream for B and
		/// fetches B's first chunk.
		/// </summary>
		public void downloadNextChunk() {
			for (;;) {
				if (downloadStream_ == null) {
					if (bundleX_ >= bundles_.Length) break;
			
					BundleDescriptor bundle = bundles_[bundleX_];
					if (cache_.hasCachedFile(bundle.objectId)) {
						Logging.writeLogLine("already downloaded resource bundle "+Util.cdsObjectId2string(bundle.objectId));
						bundleX_++;
						continue;
					}
			
					// serviceId and objectId are URL-encoded because their string forms go into
					// the query string.
					String url = baseStreamingUrl_+
						"?serviceId="+HttpUtility.UrlEncode(Util.cdsObjectId2string(bundle.serviceId))+
						"&objectId="+HttpUtility.UrlEncode(Util.cdsObjectId2string(bundle.objectId));
					downloadStream_ = new ReconnectingHttpDownloadStream(url, credential_);
				}
		
				downloadStream_.downloadNextChunk();
				if (downloadStream_.isDownloadComplete()) {
					BundleDescriptor bundle = bundles_[bundleX_];

					//download complete, move from temporary file to destination file
					try {
						String destinationFileName = cache_.getCacheFileName(bundle.objectId);
						String temporaryFileName = destinationFileName+".tmp";

						Util.createParentDirs(temporaryFileName);
						// The finished download is read back out of the stream into a .tmp file,
						// which is then moved over the destination, so the cache never holds a
						// half-written bundle under its final name.
						using (Stream to = new FileStream(temporaryFileName, FileMode.Create, FileAccess.Write)) {
							copyStreamFromTo(downloadStream_, to);
						}

						File.Delete(destinationFileName);
						File.Move(temporaryFileName, destinationFileName);
					} catch (Exception ex) {
						Logging.writeLogLine(ex); //gobble
					} finally {
						// Under Mono the connection stays taken until the response is closed.
						downloadStream_.stopDownload();
						downloadStream_.Close();
						downloadStream_ = null;
					}

					bundleX_++;
				}
				break;
			}
		}

		public bool isDownloadComplete() {
			return bundleX_ >= bundles_.Length;
		}

		public void pauseDownload() {
			if (downloadStream_ != null) {
				downloadStream_.pauseDownload();
			}
		}

		private static void copyStreamFromTo(Stream from, Stream to) {
			byte[] buf = new byte[4096];
			for (;;) {
				int readLength = from.Read(buf, 0, buf.Length);
				if (readLength == 0) break;
				to.Write(buf, 0, readLength);
			}
		}

		private readonly string baseStreamingUrl_;
		private readonly NetworkCredential credential_;
		private readonly ResourceBundleCache cache_;
		private readonly BundleDescriptor[] bundles_;

		private int bundleX_;

		private ReconnectingHttpDownloadStream downloadStream_;
	}
}
