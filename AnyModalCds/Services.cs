/*
 * Client proxies for the urn:cds SOAP services, one class per service binding, each talking to the
 * endpoint URL given to its constructor. Every operation follows one pattern: the arguments go
 * into an object array in parameter order, and SoapHttpClientProtocol.Invoke sends them as an
 * RPC-style request named after the operation. Element 0 of the returned array is then cast to the
 * declared return type, while void operations ignore the result. A SOAP fault reaches the caller
 * as a SoapException from Invoke. The clients keep no state of their own besides the URL and the
 * inherited connection settings, so calls need no particular order. WSJobControlImplService also
 * implements JobControl, so callers can depend on just its two document lookups.
 */
namespace AnyModalCds {
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// SOAP RPC client of the CDS job control service (urn:cds), at &lt;domain url&gt;/services/JobControl.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code"),System.Web.Services.WebServiceBindingAttribute(Name="JobControlSoapBinding", Namespace="urn:cds"),System.Diagnostics.DebuggerStepThroughAttribute()]
    public class WSJobControlImplService : System.Web.Services.Protocols.SoapHttpClientProtocol, JobControl {
        
        /// <summary>
        /// The URL must be the full endpoint of the service; nothing else is set here, so timeouts
        /// and credentials keep the SoapHttpClientProtocol defaults unless a caller changes them.
        /// </summary>
        public WSJobControlImplService(string url) {
            this.Url = url;
        }
        
        /// <summary>
        /// An empty first argument means an empty SOAPAction header; the SoapElement name on the
        /// return must match the element the response puts the result in.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getServiceVersionReturn")]
        public string getServiceVersion() {
            // The operation has no parameters, so the argument array is empty.
            object[] results = this.Invoke("getServiceVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")]
        public void saveEditedDocument(ObjectId jobId, CdsDocument doc) {
            // A void operation, so the response carries nothing that the client reads.
            this.Invoke("saveEditedDocument", new object[] {
                        jobId,
                        doc});
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getJobReturn")]
        public Job getJob(ObjectId jobId) {
            // The array order must follow the method's parameter order, since Invoke maps the
            // values onto this method's parameters by position.
            object[] results = this.Invoke("getJob", new object[] {
                        jobId});
            return ((Job)(results[0]));
        }
        
        /// <summary>
        /// Each document of the set becomes a job of its own, with the external id of the same index.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")]
        public void splitJob(CdsDocumentSet set, string[] newExternalIds) {
            this.Invoke("splitJob", new object[] {
                        set,
                        newExternalIds});
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getEditingDocumentReturn")]
        public CdsDocumentSet getEditingDocument(ObjectId jobId, ObjectId documentModelId) {
            // getEditingDocument and getTypingDocument differ only in the operation name; both are
            // required by the JobControl interface.
            object[] results = this.Invoke("getEditingDocument", new object[] {
                        jobId,
                        documentModelId});
            return ((CdsDocumentSet)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getTypingDocumentReturn")]
        public CdsDocumentSet getTypingDocument(ObjectId jobId, ObjectId documentModelId) {
            object[] results = this.Invoke("getTypingDocument", new object[] {
                        jobId,
                        documentModelId});
            return ((CdsDocumentSet)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getJobIdReturn")]
        public ObjectId getJobId(string jobIdString) {
            // Asks the service for the ObjectId that matches a job id string, the form that the
            // other job operations take.
            object[] results = this.Invoke("getJobId", new object[] {
                        jobIdString});
            return ((ObjectId)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getStatusReturn")]
        public JobStatus getStatus(ObjectId jobId) {
            object[] results = this.Invoke("getStatus", new object[] {
                        jobId});
            // JobStatus.state comes back as a number; compare it with JobState values cast to int.
            return ((JobStatus)(results[0]));
        }
        
        /// <summary>
        /// At most max jobs in the given state within the interval, for the given transcriptionists.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("listJobsReturn")]
        public JobStatus[] listJobs(TimeInterval interval, JobState state, ObjectId[] activeTranscriptionist, int max) {
            // Under XML serialization the state goes out as its member name, such as ASSIGNED, not
            // as the number that JobStatus.state returns, so renaming a member and reordering
            // members affect different directions.
            object[] results = this.Invoke("listJobs", new object[] {
                        interval,
                        state,
                        activeTranscriptionist,
                        max});
            return ((JobStatus[])(results[0]));
        }
    }
    
    /// <summary>
    /// SOAP RPC client of the CDS document model repository (urn:cds).
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code"),System.Web.Services.WebServiceBindingAttribute(Name="DocumentModelRepositorySoapBinding", Namespace="urn:cds"),System.Diagnostics.DebuggerStepThroughAttribute()]
    public class WSDocumentModelRepositoryImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public WSDocumentModelRepositoryImplService(string url) {
            this.Url = url;
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getCheckSumReturn")]
        public int getCheckSum(ObjectId documentId) {
            object[] results = this.Invoke("getCheckSum", new object[] {
                        documentId});
            // Unboxing to int throws if the response holds no integer, since a value type cannot
            // take null.
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getObjectIdReturn")]
        public ObjectId getObjectId(ObjectId documentId) {
            object[] results = this.Invoke("getObjectId", new object[] {
                        documentId});
            return ((ObjectId)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("listAvailableWorktypesReturn")]
        public CodedValue[] listAvailableWorktypes(ObjectId documentId) {
            // Returns CodedValue entries, the same type that getMatchingCompleteModel takes for
            // its worktype and customer arguments.
            object[] results = this.Invoke("listAvailableWorktypes", new object[] {
                        documentId});
            return ((CodedValue[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getMatchingCompleteModelReturn")]
        public DocumentModel getMatchingCompleteModel(ObjectId documentId, CodedValue worktype, CodedValue customer) {
            object[] results = this.Invoke("getMatchingCompleteModel", new object[] {
                        documentId,
                        worktype,
                        customer});
            return ((DocumentModel)(results[0]));
        }
    }
    
    /// <summary>
    /// SOAP RPC client of the CDS related entity sets (urn:cds): the resource bundles of a document.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code"),System.Web.Services.WebServiceBindingAttribute(Name="RelatedEntitySetSoapBinding", Namespace="urn:cds"),System.Diagnostics.DebuggerStepThroughAttribute()]
    public class WSRelatedEntitySetImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// This class and WSNormalTextRepositoryImplService both call an operation named
        /// listBundles with the same argument and result types; only their bindings and the URL
        /// passed here tell the two services apart.
        /// </summary>
        public WSRelatedEntitySetImplService(string url) {
            this.Url = url;
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("listBundlesReturn")]
        public BundleDescriptor[] listBundles(ObjectId documentId) {
            object[] results = this.Invoke("listBundles", new object[] {
                        documentId});
            return ((BundleDescriptor[])(results[0]));
        }
    }
    
    /// <summary>
    /// SOAP RPC client of the CDS normal text repository (urn:cds): the resource bundles of a document.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code"),System.Web.Services.WebServiceBindingAttribute(Name="NormalTextRepositorySoapBinding", Namespace="urn:cds"),System.Diagnostics.DebuggerStepThroughAttribute()]
    public class WSNormalTextRepositoryImplService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public WSNormalTextRepositoryImplService(string url) {
            this.Url = url;
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("listBundlesReturn")]
        public BundleDescriptor[] listBundles(ObjectId documentId) {
            // Same request as WSRelatedEntitySetImplService.listBundles, sent to this client's
            // URL.
            object[] results = this.Invoke("listBundles", new object[] {
                        documentId});
            return ((BundleDescriptor[])(results[0]));
        }
    }
}
