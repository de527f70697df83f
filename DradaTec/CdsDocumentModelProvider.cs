/*
 * Builds the list of document models a job may choose from, and picks a selected one, using the
 * server's document model repository. getDocumentModels first tries to get a checksum and a
 * repository id so that complete models can be cached. load_2_10_DocModels then walks the
 * available worktypes. It fetches each model through getMatchingCompleteModel, which looks in the
 * cache before asking the server. Worktype codes are read either as location and worktype joined
 * by one underscore, or as plain codes, depending on a setting read in setCredentials;
 * setCredentials must run before any other call.
 */
using System;
using System.Xml;
using AnyModalCds;
using DradeRo;

namespace DradaTec {
	public class CdsDocumentModelProvider : DocumentModelProvider, Plugin {
		/// <summary>
		/// Set to false for the rest of this instance's life once the server rejects the checksum
		/// call, so later calls skip caching entirely.
		/// </summary>
		bool areDMsCachable=true;
    private ServerAccess serverAccess_;
    private DocumentModelCache documentModelCache;
    private bool useLocationWorktypes_=true;

    void Plugin.setCredentials(UserCredentials userCredentials) {
      serverAccess_ = new ServerAccess(userCredentials);
      // Only "yes" or "true" enable location worktypes. Any other value present disables them, and
      // an absent setting keeps the default of true.
      if (System.Configuration.ConfigurationSettings.AppSettings["UseLocationWorktypes"]!=null)
        useLocationWorktypes_=System.Configuration.ConfigurationSettings.AppSettings["UseLocationWorktypes"]=="yes" ||
	  System.Configuration.ConfigurationSettings.AppSettings["UseLocationWorktypes"]=="true";

      documentModelCache = new DocumentModelCache();
    }

    DocumentModels DocumentModelProvider.getDocumentModels(ObjectId documentId, XmlDocument cdaDocument) {
			Logging.writeLogLine("JobDownload worktype list download start");
      WSDocumentModelRepositoryImplService docModelService=getDocumentModelRepository();

      ObjectId dmRepositoryId=null;

      if (areDMsCachable) {
				bool haveGotCheckSum=false;
				int checkSum=0;
				try {
					Logging.writeLogLine("calling docModelService.getCheckSum");
					checkSum=docModelService.getCheckSum(documentId);
					Logging.writeLogLine("returned from docModelService.getCheckSum");
					haveGotCheckSum=true;
				} catch (Exception e) {
					// Only a SAX exception message is handled here, as a server without checksum
					// support. Every other error is rethrown.
					if (!e.Message.StartsWith("org.xml.sax.SAXException:"))
						throw e;
					Logging.writeLogLine("fall back to old non-cached DM download after "+e.Message);

					areDMsCachable=false;
				}

				// Without a checksum, dmRepositoryId stays null, which turns off cache use for
				// this call.
				if (haveGotCheckSum) {
					try {
						dmRepositoryId=docModelService.getObjectId(documentId);
						if (dmRepositoryId!=null)
							documentModelCache.setRepositoryCheckSum(dmRepositoryId, checkSum);
					} catch (Exception e) {
						// A failed id lookup only disables caching for this call; the models are
						// still loaded from the server.
						dmRepositoryId=null;
						Logging.writeLogLine(e);
					}
				}
      }

      string jobWorkTypeId;
      string jobLocationId;

      if (useLocationWorktypes_) {
        jobWorkTypeId=getWorkTypeId(cdaDocument);
        jobLocationId=getLocationId(cdaDocument);

        // A null location later lets worktypes from every location through. A null worktype id
        // means no model gets selected.
        if (jobWorkTypeId==null || jobLocationId==null)
          Logging.writeLogLine("document lacking worktype location info, allowing all document models");
      } else {
        jobWorkTypeId=getWorkTypeCode(cdaDocument);
        jobLocationId=null;
      }

      DocumentModels result=new DocumentModels();
      load_2_10_DocModels(docModelService, dmRepositoryId, documentId, jobLocationId, jobWorkTypeId, result);

			Logging.writeLogLine("JobDownload worktype list download end");
      return result;
    }

    private void load_2_10_DocModels(WSDocumentModelRepositoryImplService docModelService, ObjectId dmRepositoryId, ObjectId documentId, string jobLocationId, string jobWorkTypeId, DocumentModels result) {
      CodedValue [] availableWorktypes=docModelService.listAvailableWorktypes(documentId);

      if (availableWorktypes==null)
        return;

      foreach(CodedValue worktype in availableWorktypes) {
        if (useLocationWorktypes_) {
          // For example, "L1_W7" gives location "L1" and worktype "W7". Codes with no underscore
          // or with more than one are skipped.
          string [] locationAndWorktype=worktype.code.Split('_');

          if (locationAndWorktype.Length!=2) {
            Logging.writeLogLine("unexpected work type code format: "+worktype.code);
            continue;
          }

          string worktypeLocationId=locationAndWorktype[0];

          // When jobLocationId is non-null, only worktypes whose location part equals it are kept.
          if (jobLocationId!=null && worktypeLocationId!=jobLocationId)
            continue;

          DocumentModel dm=getMatchingCompleteModel(docModelService, dmRepositoryId, documentId, worktype);

          if (dm==null) {
            Logging.writeLogLine("getMatchingCompleteModel returned null, ignoring DM");
            continue;
          }

          // A model without its own display name takes the name from the worktype listing.
          if (dm.worktype.displayName==null)
            dm.worktype.displayName=worktype.displayName;

          result.alternativeModels.Add(dm);

          string worktypeWorkTypeId=locationAndWorktype[1];

          // Later matches overwrite earlier ones, so the last matching worktype becomes the
          // selected model.
          if (jobWorkTypeId==worktypeWorkTypeId)
            result.selectedModel=dm;

        } else {
          DocumentModel dm=getMatchingCompleteModel(docModelService, dmRepositoryId, documentId, worktype);
          if (dm==null) {
            Logging.writeLogLine("getMatchingCompleteModel returned null, ignoring DM");
            continue;
          }
          if (dm.worktype.displayName==null)
            dm.worktype.displayName=worktype.displayName;

          result.alternativeModels.Add(dm);

          if (worktype.code!=null && worktype.code==jobWorkTypeId)
            result.selectedModel=dm;
        }
      }

      // In plain-code mode with no match, the last listed model is selected. In location mode
      // selectedModel may stay null.
      if (!useLocationWorktypes_ && result.selectedModel==null && result.alternativeModels.Count>0)
        result.selectedModel=(DocumentModel) result.alternativeModels[result.alternativeModels.Count-1];
    }

    // possibly from cache
    private DocumentModel getMatchingCompleteModel(WSDocumentModelRepositoryImplService docModelService, ObjectId dmRepositoryId, ObjectId docId, CodedValue workType) {
      DocumentModel mergedModel=null;

      // A null repository id means this lookup neither reads nor writes the cache.
      if (dmRepositoryId!=null)
        mergedModel=documentModelCache.getDocumentModel(dmRepositoryId, workType);

      if (mergedModel==null) {
        CodedValue customer=new CodedValue();
        // The same fixed customer code is sent for every request.
        customer.code="UnknownDomain";
        mergedModel=docModelService.getMatchingCompleteModel(docId, workType, customer);

        if (dmRepositoryId!=null && mergedModel!=null)
          documentModelCache.setDocumentModel(dmRepositoryId, workType, mergedModel);
      }
      return mergedModel;
    }

    private static string getWorkTypeId(XmlDocument cdaDocument) {
      XmlNamespaceManager nsmgr=Util.newCdsXmlNamespaceManager(cdaDocument);
      XmlNode workTypeAttribute=cdaDocument.SelectSingleNode("/hl7:ClinicalDocument/mm:worktype/@code", nsmgr);
      if (workTypeAttribute==null)
        return null;

      // Yields null when the code does not split into exactly two parts.
      return splitUnderscore(workTypeAttribute.InnerText, 1);
    }

    private static string getLocationId(XmlDocument cdaDocument) {
      XmlNamespaceManager nsmgr=Util.newCdsXmlNamespaceManager(cdaDocument);
      XmlNode workTypeAttribute=cdaDocument.SelectSingleNode("/hl7:ClinicalDocument/mm:worktype/@code", nsmgr);
      if (workTypeAttribute==null)
        return null;

      return splitUnderscore(workTypeAttribute.InnerText, 0);
    }

    private static string getWorkTypeCode(XmlDocument cdaDocument) { // considers only work type, but not location
      XmlNamespaceManager nsmgr=Util.newCdsXmlNamespaceManager(cdaDocument);
      XmlNode workTypeAttribute=cdaDocument.SelectSingleNode("/hl7:ClinicalDocument/mm:worktype/@code", nsmgr);
      if (workTypeAttribute==null)
        return null;

      return workTypeAttribute.InnerText;
    }

    /// <summary>
    /// Index 0 returns the location and index 1 returns the worktype. For example, "A_B_C" splits
    /// into three parts and yields null.
    /// </summary>
    private static string splitUnderscore(string mangledLocationAndWorktype, int zeroOrOne) {
      string [] locationAndWorktype=mangledLocationAndWorktype.Split('_');
      if (locationAndWorktype.Length!=2)
        return null;
      else
        return locationAndWorktype[zeroOrOne];
    }

    public WSDocumentModelRepositoryImplService getDocumentModelRepository() {
      // Each call builds and initialises a new service proxy; none is kept between calls.
      WSDocumentModelRepositoryImplService docModelRepository=new WSDocumentModelRepositoryImplService(serverAccess_.getCdsSoapEndPointUrl("/services/DocumentModelRepository"));
      serverAccess_.initCdsSoapEndPoint(docModelRepository);
      return docModelRepository;
    }
  }
}
