// Stand-in for the clinical document server (CDS): a small HTTP server on 127.0.0.1 that answers
// the SOAP calls of the AnyModalCds and DradaTec proxies and the audio and bundle downloads from a
// folder of jobs (see JobFolder).
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using AnyModalCds;

namespace CdsServer
{
	/// <summary>
	/// Serves &lt;any prefix&gt;/services/JobControl, /services/&lt;Domain&gt;Wrapper,
	/// /services/DocumentModelRepository, /services/NormalTextRepository,
	/// /services/RelatedEntitySet (SOAP 1.1 RPC/encoded, namespace urn:cds), /streaming?jobId= and
	/// /bundle?serviceId=&amp;objectId= (with &amp;startByte=), each behind HTTP basic
	/// authentication.
	/// </summary>
	public class Server
	{
		public const string CDS_NAMESPACE = "urn:cds";
		private const string SOAP_ENVELOPE = "http://schemas.xmlsoap.org/soap/envelope/";
		private const string SOAP_ENCODING = "http://schemas.xmlsoap.org/soap/encoding/";

		/// <summary>
		/// The URL of the domain (everything before /services/) of the SOAP call being answered.
		/// </summary>
		[ThreadStatic] public static string domainUrl;

		private HttpListener listener_ = new HttpListener();
		private Hashtable users_;
		private JobFolder folder_;
		private Hashtable services_ = new Hashtable();
		private Hashtable serializers_ = new Hashtable();

		public static void Main(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("usage: CdsServer.exe <port> <jobsFolder> <user>:<password> [<user>:<password> ...]");
				Environment.Exit(2);
			}
			Hashtable users = new Hashtable();
			for (int i = 2; i < args.Length; i++)
			{
				int colon = args[i].IndexOf(':');
				users[args[i].Substring(0, colon)] = args[i].Substring(colon + 1);
			}
			new Server(int.Parse(args[0]), args[1], users).start();
			Console.WriteLine("CDS stand-in listening on http://127.0.0.1:" + args[0] + "/ for the jobs in " + Path.GetFullPath(args[1]));
			Thread.Sleep(Timeout.Infinite);
		}

		public Server(int port, string jobsFolder, Hashtable users)
		{
			users_ = users;
			folder_ = new JobFolder(jobsFolder);
			listener_.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener_.AuthenticationSchemes = AuthenticationSchemes.Basic;
			services_["JobControl"] = new JobControlService(folder_);
			services_["Wrapper"] = new WorkflowWrapperService(folder_, users);
			services_["DocumentModelRepository"] = new DocumentModelRepositoryService(folder_);
			services_["NormalTextRepository"] = new BundleRepositoryService(folder_, JobFolder.NORMALS);
			services_["RelatedEntitySet"] = new BundleRepositoryService(folder_, JobFolder.RELATED_ENTITIES);
		}

		public void start()
		{
			listener_.Start();
			listener_.BeginGetContext(new AsyncCallback(onRequest), null);
		}

		public void stop()
		{
			listener_.Close();
		}

		/// <summary>
		/// Each request runs on its own pool thread, so a slow download does not hold up the SOAP
		/// calls; those take turns on the folder.
		/// </summary>
		private void onRequest(IAsyncResult asyncResult)
		{
			HttpListenerContext context;
			try
			{
				context = listener_.EndGetContext(asyncResult);
				listener_.BeginGetContext(new AsyncCallback(onRequest), null);
			}
			catch (Exception)
			{
				return; // stopped
			}
			try
			{
				handle(context);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(context.Request.Url + ": " + e.Message);
			}
			finally
			{
				try { context.Response.Close(); } catch (Exception) { }
			}
		}

		private void handle(HttpListenerContext context)
		{
			HttpListenerBasicIdentity identity = (HttpListenerBasicIdentity)context.User.Identity;
			if (!users_.ContainsKey(identity.Name) || (string)users_[identity.Name] != identity.Password)
			{
				context.Response.StatusCode = 401;
				context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"CDS\"");
				return;
			}
			string path = context.Request.Url.AbsolutePath;
			NameValueCollection query = HttpUtility.ParseQueryString(context.Request.Url.Query);
			int startByte = query["startByte"] == null ? 0 : int.Parse(query["startByte"]);
			int services = path.LastIndexOf("/services/");
			string serviceName = services < 0 ? null : path.EndsWith("Wrapper") ? "Wrapper" : path.Substring(services + 10);
			if (path.EndsWith("/streaming"))
			{
				sendBytes(context, folder_.getAudio(ObjectIdTools.construct(query["jobId"])), startByte);
			}
			else if (path.EndsWith("/bundle"))
			{
				sendBytes(context, folder_.getBundle(ObjectIdTools.construct(query["objectId"])), startByte);
			}
			else if (serviceName != null && services_.ContainsKey(serviceName))
			{
				domainUrl = context.Request.Url.GetLeftPart(UriPartial.Authority) + path.Substring(0, services);
				answerSoap(context, services_[serviceName]);
			}
			else
			{
				context.Response.StatusCode = 404;
			}
		}

		private static void sendBytes(HttpListenerContext context, byte[] data, int startByte)
		{
			if (data == null)
			{
				context.Response.StatusCode = 404;
				return;
			}
			context.Response.ContentType = "application/octet-stream";
			context.Response.ContentLength64 = data.Length - startByte;
			context.Response.OutputStream.Write(data, startByte, data.Length - startByte);
		}

		/// <summary>
		/// The operation is the public method of the service named by the element in the SOAP body;
		/// its parameters and result are read and written by the encoded XmlSerializer mappings that
		/// the client proxies use, so the same types travel both ways.
		/// </summary>
		private void answerSoap(HttpListenerContext context, object service)
		{
			XmlTextReader reader = new XmlTextReader(context.Request.InputStream);
			reader.MoveToContent();
			reader.ReadStartElement("Envelope", SOAP_ENVELOPE);
			reader.MoveToContent();
			if (reader.LocalName == "Header")
			{
				reader.Skip();
				reader.MoveToContent();
			}
			reader.ReadStartElement("Body", SOAP_ENVELOPE);
			reader.MoveToContent();
			MethodInfo method = reader.NamespaceURI != CDS_NAMESPACE ? null
				: service.GetType().GetMethod(reader.LocalName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (method == null)
			{
				writeSoap(context, null, null, "No such operation '" + reader.LocalName + "'");
				return;
			}
			XmlSerializer[] serializers = getSerializers(method);
			object result;
			try
			{
				object[] arguments = (object[])serializers[0].Deserialize(reader);
				lock (folder_)
				{
					result = method.Invoke(service, arguments);
				}
			}
			catch (Exception e)
			{
				writeSoap(context, null, null, (e is TargetInvocationException ? e.InnerException : e).Message);
				return;
			}
			writeSoap(context, serializers[1], method.ReturnType == typeof(void) ? new object[0] : new object[] { result }, null);
		}

		private XmlSerializer[] getSerializers(MethodInfo method)
		{
			lock (serializers_)
			{
				if (!serializers_.ContainsKey(method))
				{
					ParameterInfo[] parameters = method.GetParameters();
					XmlReflectionMember[] request = new XmlReflectionMember[parameters.Length];
					for (int i = 0; i < parameters.Length; i++)
					{
						request[i] = new XmlReflectionMember();
						request[i].MemberName = parameters[i].Name;
						request[i].MemberType = parameters[i].ParameterType;
					}
					XmlReflectionMember[] response = new XmlReflectionMember[method.ReturnType == typeof(void) ? 0 : 1];
					if (response.Length == 1)
					{
						response[0] = new XmlReflectionMember();
						response[0].MemberName = method.Name + "Return";
						response[0].MemberType = method.ReturnType;
					}
					// One serializer a mapping: Mono refuses two mappings of the same member types in
					// one FromMappings call.
					SoapReflectionImporter importer = new SoapReflectionImporter(CDS_NAMESPACE + "/encodedTypes");
					serializers_[method] = new XmlSerializer[] {
						XmlSerializer.FromMappings(new XmlMapping[] { importer.ImportMembersMapping(method.Name, CDS_NAMESPACE, request, true, true, false) })[0],
						XmlSerializer.FromMappings(new XmlMapping[] { importer.ImportMembersMapping(method.Name + "Response", CDS_NAMESPACE, response, true, true, false) })[0] };
				}
				return (XmlSerializer[])serializers_[method];
			}
		}

		/// <summary>
		/// Writes the response, or a SOAP fault (HTTP 500) when faultString is given.
		/// </summary>
		private static void writeSoap(HttpListenerContext context, XmlSerializer serializer, object[] values, string faultString)
		{
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.StatusCode = faultString == null ? 200 : 500;
			MemoryStream buffer = new MemoryStream();
			XmlTextWriter writer = new XmlTextWriter(buffer, new UTF8Encoding(false));
			writer.WriteStartDocument();
			writer.WriteStartElement("soap", "Envelope", SOAP_ENVELOPE);
			writer.WriteAttributeString("xmlns", "soapenc", null, SOAP_ENCODING);
			writer.WriteAttributeString("xmlns", "tns", null, CDS_NAMESPACE);
			writer.WriteAttributeString("xmlns", "types", null, CDS_NAMESPACE + "/encodedTypes");
			writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
			writer.WriteStartElement("Body", SOAP_ENVELOPE);
			if (faultString == null)
			{
				writer.WriteAttributeString("encodingStyle", SOAP_ENVELOPE, SOAP_ENCODING);
				serializer.Serialize(writer, values);
			}
			else
			{
				writer.WriteStartElement("Fault", SOAP_ENVELOPE);
				writer.WriteElementString("faultcode", "soap:Server");
				writer.WriteElementString("faultstring", faultString);
				writer.WriteElementString("detail", "");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.Flush();
			context.Response.ContentLength64 = buffer.Length;
			buffer.WriteTo(context.Response.OutputStream);
		}
	}
}
