/*
 * Calls the workflow service's operations over SOAP through SoapHttpClientProtocol. Every
 * operation comes as a blocking method plus a Begin/End pair for asynchronous use, and all three
 * forms pass the same operation name and arguments. The blocking and End forms cast the first
 * result element to the declared return type. WelreVanAssignment is the data type the service
 * returns for structured assignments.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace DradaTec
{
	/// <summary>
	/// SOAP RPC client for the workflow service in namespace urn:cds. SoapInclude registers
	/// WelreVanAssignment so the encoded serializer can read the arrays that getAssignmentsWithRole
	/// returns.
	/// </summary>
	[System.ComponentModel.DesignerCategoryAttribute("code"),System.Xml.Serialization.SoapIncludeAttribute(typeof(WelreVanAssignment)),System.Web.Services.WebServiceBindingAttribute(Name="WorkflowWrapperSoapBinding", Namespace="urn:cds"),System.Diagnostics.DebuggerStepThroughAttribute()]
	public class WorkflowService : System.Web.Services.Protocols.SoapHttpClientProtocol {
		/// <summary>
		/// No Url is set here, so callers must assign Url before the first call;
		/// SoapHttpClientProtocol needs it to know where to send requests.
		/// </summary>
		public WorkflowService() {
		}
		
		/// <summary>
		/// Invoke looks up the method named by the string in this class and builds the message from
		/// that method's SoapRpcMethod attribute, so the string must match the method's own name.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")]
		public void logout() {
			this.Invoke("logout", new object[0]);
		}
		
		/// <summary>
		/// Begin/End forms use the same lookup: the string names the blocking method whose
		/// attributes apply. The IAsyncResult returned here is what Endlogout expects.
		/// </summary>
		public System.IAsyncResult Beginlogout(System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("logout", new object[0], callback, asyncState);
		}
		
		/// <summary>
		/// Completes the call; a SOAP error reply from the server is thrown from here.
		/// </summary>
		public void Endlogout(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		/// <summary>
		/// The return attribute names the response part getAssignmentsReturn, which the serializer
		/// places in results[0].
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getAssignmentsReturn")]
		public string[] getAssignments(string welrevanPersonId, int numberOfJobs) {
			// Arguments go in the same order as the method's parameters, which is how Invoke pairs
			// them with the parameter names.
			object[] results = this.Invoke("getAssignments", new object[] {
						welrevanPersonId,
						numberOfJobs});
			return ((string[])(results[0]));
		}
		
		public System.IAsyncResult BegingetAssignments(string welrevanPersonId, int numberOfJobs, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("getAssignments", new object[] {
						welrevanPersonId,
						numberOfJobs}, callback, asyncState);
		}
		
		/// <summary>
		/// results holds the return value first, followed by any out or ref parameters, and this
		/// operation has none.
		/// </summary>
		public string[] EndgetAssignments(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string[])(results[0]));
		}
		
		/// <summary>
		/// Same request as getAssignments, but each entry comes back as a structured
		/// WelreVanAssignment instead of a string.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getAssignmentsWithRoleReturn")]
		public WelreVanAssignment[] getAssignmentsWithRole(string welrevanPersonId, int numberOfJobs) {
			object[] results = this.Invoke("getAssignmentsWithRole", new object[] {
						welrevanPersonId,
						numberOfJobs});
			return ((WelreVanAssignment[])(results[0]));
		}
		
		public System.IAsyncResult BegingetAssignmentsWithRole(string welrevanPersonId, int numberOfJobs, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("getAssignmentsWithRole", new object[] {
						welrevanPersonId,
						numberOfJobs}, callback, asyncState);
		}
		
		public WelreVanAssignment[] EndgetAssignmentsWithRole(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((WelreVanAssignment[])(results[0]));
		}
		
		/// <summary>
		/// Sends the person id and the whole job id array in one request, and returns the service's
		/// boolean reply unchanged.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("rejectAssignmentsReturn")]
		public bool rejectAssignments(string welrevanPersonId, string[] welrevanJobIds) {
			object[] results = this.Invoke("rejectAssignments", new object[] {
						welrevanPersonId,
						welrevanJobIds});
			return ((bool)(results[0]));
		}
		
		public System.IAsyncResult BeginrejectAssignments(string welrevanPersonId, string[] welrevanJobIds, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("rejectAssignments", new object[] {
						welrevanPersonId,
						welrevanJobIds}, callback, asyncState);
		}
		
		/// <summary>
		/// The bool cast unboxes results[0], so a null return value would throw a
		/// NullReferenceException here.
		/// </summary>
		public bool EndrejectAssignments(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((bool)(results[0]));
		}
		
		/// <summary>
		/// Carries the submitting flag alongside the person and job ids, and passes the bool reply
		/// straight back to the caller.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("verifyAssignmentReturn")]
		public bool verifyAssignment(string welrevanPersonId, string welrevanJobId, bool submitting) {
			object[] results = this.Invoke("verifyAssignment", new object[] {
						welrevanPersonId,
						welrevanJobId,
						submitting});
			return ((bool)(results[0]));
		}
		
		public System.IAsyncResult BeginverifyAssignment(string welrevanPersonId, string welrevanJobId, bool submitting, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("verifyAssignment", new object[] {
						welrevanPersonId,
						welrevanJobId,
						submitting}, callback, asyncState);
		}
		
		public bool EndverifyAssignment(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((bool)(results[0]));
		}
		
		/// <summary>
		/// Has no return part, so Invoke's result array is not read; errorRate goes on the wire as
		/// a float.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")]
		public void updateErrorRate(string welrevanJobId, float errorRate) {
			this.Invoke("updateErrorRate", new object[] {
						welrevanJobId,
						errorRate});
		}
		
		public System.IAsyncResult BeginupdateErrorRate(string welrevanJobId, float errorRate, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("updateErrorRate", new object[] {
						welrevanJobId,
						errorRate}, callback, asyncState);
		}
		
		public void EndupdateErrorRate(System.IAsyncResult asyncResult) {
			this.EndInvoke(asyncResult);
		}
		
		/// <summary>
		/// Takes only the person id and returns a single string, unlike getAssignments, which takes
		/// a job count and returns an array.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getAssignmentReturn")]
		public string getAssignment(string welrevanPersonId) {
			object[] results = this.Invoke("getAssignment", new object[] {
						welrevanPersonId});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BegingetAssignment(string welrevanPersonId, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("getAssignment", new object[] {
						welrevanPersonId}, callback, asyncState);
		}
		
		public string EndgetAssignment(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		/// <summary>
		/// Takes no arguments, so an empty object array is passed, and the single result is cast to
		/// string.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getAudioDownloadEndPointReturn")]
		public string getAudioDownloadEndPoint() {
			object[] results = this.Invoke("getAudioDownloadEndPoint", new object[0]);
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BegingetAudioDownloadEndPoint(System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("getAudioDownloadEndPoint", new object[0], callback, asyncState);
		}
		
		public string EndgetAudioDownloadEndPoint(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		/// <summary>
		/// The credential verifier's cached transcriber lookup goes through this operation, with
		/// the user name taken from ServerAccess.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getWelreVanTranscriberObjectIDReturn")]
		public string getWelreVanTranscriberObjectID(string username, string rolename) {
			object[] results = this.Invoke("getWelreVanTranscriberObjectID", new object[] {
						username,
						rolename});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BegingetWelreVanTranscriberObjectID(string username, string rolename, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("getWelreVanTranscriberObjectID", new object[] {
						username,
						rolename}, callback, asyncState);
		}
		
		public string EndgetWelreVanTranscriberObjectID(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		/// <summary>
		/// Like getAudioDownloadEndPoint, sends an empty argument array and casts the single result
		/// to string.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getDummyProductionRoleReturn")]
		public string getDummyProductionRole() {
			object[] results = this.Invoke("getDummyProductionRole", new object[0]);
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BegingetDummyProductionRole(System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("getDummyProductionRole", new object[0], callback, asyncState);
		}
		
		public string EndgetDummyProductionRole(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
		
		/// <summary>
		/// Same arguments as getAssignments, but the reply is one string rather than a string
		/// array.
		/// </summary>
		[System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="urn:cds", ResponseNamespace="urn:cds")][return: System.Xml.Serialization.SoapElementAttribute("getAssignments2Return")]
		public string getAssignments2(string welrevanPersonId, int numberOfJobs) {
			object[] results = this.Invoke("getAssignments2", new object[] {
						welrevanPersonId,
						numberOfJobs});
			return ((string)(results[0]));
		}
		
		public System.IAsyncResult BegingetAssignments2(string welrevanPersonId, int numberOfJobs, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("getAssignments2", new object[] {
						welrevanPersonId,
						numberOfJobs}, callback, asyncState);
		}
		
		public string EndgetAssignments2(System.IAsyncResult asyncResult) {
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
	}
	
	/// <summary>
	/// SoapType maps this class to the encoded type WelreVanAssignment in urn:cds. The serializer
	/// fills the public fields by matching element names, so renaming a field would stop it being
	/// read from responses.
	/// </summary>
	[System.Xml.Serialization.SoapTypeAttribute("WelreVanAssignment", "urn:cds")]
	public class WelreVanAssignment {
		public string SRTSProviderJobID;
		
		public bool STAT;
		
		public long jobID;
		
		public string role;
	}
}
