/*
 * Holds one user's credentials and builds server web-service endpoints from a URL prefix and a
 * domain kept in static fields shared by all instances. The credentials constructor loads both
 * from ServerAccessConfigDialog.config only when either is unset, while the four-argument
 * constructor and setCdsEndpoint overwrite them for every instance. getJobControl creates one
 * client on first use and keeps it until the password changes.
 */
using System;
using System.Collections.Specialized;
using AnyModalCds;
using DradeRo;
using System.Net;
using System.Web.Services.Protocols;

namespace DradaTec
{
public class ServerAccess
{
  private WSJobControlImplService jobControl = null;
  private string userId;
  private string userPwd;
  private static string serverUrlPrefix;
  private static string domain;

  public ServerAccess(UserCredentials credentials)
  {
    userId = credentials.id;
    userPwd = credentials.password;
    if (serverUrlPrefix == null || domain == null)
    {
			NameValueCollection configuration = Config.load("ServerAccessConfigDialog.config");
			serverUrlPrefix = configuration["serverUrlPrefix"];
			if (serverUrlPrefix.StartsWith("http") && !(serverUrlPrefix.EndsWith("/"))) serverUrlPrefix += "/";
			domain = configuration["domain"];
    }
  }
  
  public static void setCdsEndpoint(string serverurlPrefix_, string domain_)
  {
    serverUrlPrefix = serverurlPrefix_;
    domain = domain_;
  }

  public ServerAccess(string userId_, string userPwd_, 
          string serverUrlPrefix_, string domain_)
  {
    userId = userId_;
    userPwd = userPwd_;
    serverUrlPrefix = serverUrlPrefix_;
    domain = domain_;
  }

  public string getUserId()
  {
    return userId;
  }

  public string getUserPwd()
  {
    return userPwd;
  }

  public void setUserPwd(string newPwd)
  {
    userPwd = newPwd;
    // Clearing the cached client makes the next getJobControl call build one carrying the new
    // password.
    jobControl = null;
  }

  public string getServerUrlPrefix()
  {
    return serverUrlPrefix;
  }

  public string getDomain()
  {
    return domain;
  }

  public WSJobControlImplService getJobControl()
  {
    if (jobControl==null)
    {
	    jobControl = new WSJobControlImplService(getCdsSoapEndPointUrl("/services/JobControl"));
			initCdsSoapEndPoint(jobControl);
			// The 30000 ms default applies to every caller sharing this client;
			// CdsDocumentSubmitter raises it only around its long calls.
			jobControl.Timeout = 30000;
			Logging.writeLogLine("getJobControl using url=" + jobControl.Url);
    }
    return jobControl;
  }
  
  public WorkflowService getWorkflowService()
  {
		WorkflowService ws = new WorkflowService();
		ws.Url = getCdsSoapEndPointUrl("/services/"+Util.uppercaseFirstChar(getDomain())+"Wrapper");
    initCdsSoapEndPoint(ws);
		return ws;
  }

	// Example param: "/services/JobControl"
  public string getCdsSoapEndPointUrl(string relativePathAfterDomainName)
  {
    return (getDomainUrlPrefix() + relativePathAfterDomainName);
  }
  
  public void initCdsSoapEndPoint(SoapHttpClientProtocol service)
  {
		service.Credentials = getNetworkCredential();
		// PreAuthenticate makes the client send the credentials with requests after the first one
		// without waiting for an authentication challenge.
		service.PreAuthenticate = true;  
  }

	public string getResourceBundleStreamingBaseUrl()
	{
		return getDomainUrlPrefix() + "/bundle";
	}
  
	public NetworkCredential getNetworkCredential()
	{
		return new NetworkCredential(userId, userPwd);
	}
  
  public string getDomainUrlPrefix()
  {
    // No separator is inserted, so relative paths such as "/services/JobControl" and "/bundle"
    // must begin with a slash.
    return serverUrlPrefix + domain;
  }
}
}
