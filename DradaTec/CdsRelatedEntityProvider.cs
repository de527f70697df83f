using System;
using System.Xml;
using DradeRo;
using DradaTec;
using AnyModalCds;
using System.Web.Services.Protocols;

namespace DradaTec
{
	/// <summary>
	///  Uses a HTTP web service to read the Related Object information from EvnoRexCDS server.
	/// </summary>
    public class CdsRelatedEntityProvider : RelatedEntityProvider, Plugin, IDisposable
	{
        private ServerAccess serverAccess_;

        void Plugin.setCredentials(UserCredentials userCredentials)
		{
			serverAccess_ = new ServerAccess(userCredentials);
		}

		RelatedEntityIterator RelatedEntityProvider.getRelatedEntityIterator(ObjectId documentId, System.Xml.XmlDocument cdaDocument)
        {
            // use http web service
            BundleDescriptor[] bundles = null;
            try
            {
                WSRelatedEntitySetImplService relatedEntityRepository = getRelatedEntityRepository();
                bundles = relatedEntityRepository.listBundles(documentId);
            }
            catch (SoapException e)
            {
                Logging.writeLogLine(e);
                bool isSAXException = e.Message.StartsWith("org.xml.sax.SAXException");
                bool isServiceMissing = e.Message.StartsWith("java.lang.Exception: Service") && e.Message.IndexOf("does not exist") != -1;
                // A SAX fault, or a fault reporting that the back-end service does not exist,
                // leaves bundles null and selects the local-folder fallback; any other fault is
                // thrown again.
                if (!isSAXException && !isServiceMissing) // allow fail, SAX exception happens if no bundles on server but response is bad XML
                {
                    throw e;
                }
            }

            // if service first failed, try local file system
		    if (bundles == null)
		    {
			    Logging.writeLogLine("using locally installed providers");
			    // The local folder lookup uses the customer name from the clinical document.
			    return new LegacyDirectoryRelatedEntityIterator(Util.getCustomerName(cdaDocument));
		    }

		    // use web service but pull all files to local drive first
		    ResourceBundleCache cache = ResourceBundleCache.getInstance("providers");
		    string resourceBundleStreamingBaseUrl = serverAccess_.getResourceBundleStreamingBaseUrl();
		    ResourceBundleStreamer streamer = new ResourceBundleStreamer(resourceBundleStreamingBaseUrl, serverAccess_.getNetworkCredential(), bundles, cache);
		    // Every bundle is downloaded into the local cache before the iterator is built, so
		    // reading never waits on the network.
		    while (!streamer.isDownloadComplete())
		    {
			    streamer.downloadNextChunk();
		    }
		    return new ResourceBundleRelatedEntityIterator(streamer.getCache(), streamer.getBundleDescriptors());
        }

        private WSRelatedEntitySetImplService getRelatedEntityRepository()
        {
            // A new SOAP proxy is created and set up for each request.
            WSRelatedEntitySetImplService service = new WSRelatedEntitySetImplService(serverAccess_.getCdsSoapEndPointUrl("/services/RelatedEntitySet"));
            serverAccess_.initCdsSoapEndPoint(service);
            return service;
        }

        public void Dispose()
        {
            // Removes old entries from the shared bundle cache when the provider is disposed.
            ResourceBundleCache.eraseOldEntries();
        }
    }
}
