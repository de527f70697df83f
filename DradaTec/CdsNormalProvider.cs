using System;
using System.Xml;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using AnyModalCds;
using DradeRo;

namespace DradaTec
{
	/// <summary>
	/// Supplies standard texts from the server's bundles, or from locally installed files when the
	/// server lacks the service.
	/// </summary>
	public class CdsNormalProvider : NormalProvider, Plugin, IDisposable
	{
		private ServerAccess serverAccess_;

		void Plugin.setCredentials(UserCredentials userCredentials)
		{
			serverAccess_ = new ServerAccess(userCredentials);
		}

		NormalIterator NormalProvider.getNormalIterator(ObjectId documentId, XmlDocument cdaDocument)
		{
			BundleDescriptor[] bundleDescriptors = null;
			string message;
			bool isSAXException, isServiceMissing;
			try
			{
				// Requires setCredentials to have run first, since serverAccess_ is only set
				// there.
				WSNormalTextRepositoryImplService normalTextRepository = getNormalTextRepository();
				bundleDescriptors = normalTextRepository.listBundles(documentId);
			}
			catch (SoapException e)
			{
				Logging.writeLogLine(e);
				message = e.Message;
				// SoapException thrown when the version of CDS is too old to have the new web services
				isSAXException = message.StartsWith("org.xml.sax.SAXException");
				// SoapException thrown when the version of CDS is new enough to have the new web services but
				// the CDE doesn't have the one named "NormalTextRepository", which will be the case for English.
				isServiceMissing = message.StartsWith("java.lang.Exception: Service")
						&& ((message.IndexOf("does not exist") != -1));

				if (!isSAXException && !isServiceMissing)
				{
					// Rethrows any other SOAP failure; only the two known "service unavailable"
					// messages lead to the local fallback.
					throw e;
				}
			}
			
			if (bundleDescriptors == null)
			{
				Logging.writeLogLine("using locally installed normals");
				return new LegacyDirectoryNormalIterator(Util.getCustomerName(cdaDocument));
			}

			ResourceBundleCache resourceBundleCache = ResourceBundleCache.getInstance("normals");
			string url = serverAccess_.getResourceBundleStreamingBaseUrl();
			ResourceBundleStreamer resourceBundleStreamer =
					new ResourceBundleStreamer(url, serverAccess_.getNetworkCredential(), bundleDescriptors, resourceBundleCache);
			// download bundles not in the cache first.
			while (!resourceBundleStreamer.isDownloadComplete())
			{
				resourceBundleStreamer.downloadNextChunk();
			}
			return new ResourceBundleNormalIterator(
					resourceBundleStreamer.getCache(),
					resourceBundleStreamer.getBundleDescriptors());
		}
		
		public WSNormalTextRepositoryImplService getNormalTextRepository()
		{
			WSNormalTextRepositoryImplService normalTextRepository =
				new WSNormalTextRepositoryImplService(serverAccess_.getCdsSoapEndPointUrl("/services/NormalTextRepository"));
			serverAccess_.initCdsSoapEndPoint(normalTextRepository);
			return normalTextRepository;
		}
		
    /// <summary>
    /// Dispose prunes stale entries from all caches, not just the "normals" one.
    /// </summary>
    public void Dispose()
    {
			ResourceBundleCache.eraseOldEntries();
    }
	}
}
