/*
 * Static helpers shared by the providers. They convert object ids to and from strings, set up XML
 * namespaces and query CDA documents, find the executable's directory, look up job status and list
 * files recursively.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Diagnostics;

namespace DradaTec {
  public class Util {
    /// <summary>
    /// Computed once under exeDirLock_ and then reused; the trailing separator is trimmed.
    /// </summary>
    private static string exeDir_=null;
    private static object exeDirLock_=new object();

    public readonly static string HL7_NAMESPACE="urn:hl7-org:v3";
    public readonly static string MM_NAMESPACE="http://welrevan.com/cdaExtensions";

    public static string cdsObjectId2string(AnyModalCds.ObjectId id) {
      return AnyModalCds.ObjectIdTools.toString(id);
    }

    public static AnyModalCds.ObjectId string2cdsObjectId(string s) {
      return AnyModalCds.ObjectIdTools.construct(s);
    }

    public static void createParentDirs(string fileName) {
      Directory.CreateDirectory(Path.GetDirectoryName(fileName));
    }

    public static string getExeDir() {
      lock (exeDirLock_) {
        if (exeDir_==null) {
          exeDir_=AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        }

        return exeDir_;
      }
    }

    public static XmlNamespaceManager newCdsXmlNamespaceManager(XmlDocument doc) {
      XmlNamespaceManager result=new XmlNamespaceManager(doc.NameTable);
      // Registers the hl7 and mm prefixes that the XPath queries in this code rely on.
      result.AddNamespace("hl7", HL7_NAMESPACE);
      result.AddNamespace("mm", MM_NAMESPACE);
      return result;
    }

    public static string getCustomerName(XmlDocument cdaDocument) {
      XmlNamespaceManager nsmgr=newCdsXmlNamespaceManager(cdaDocument);
      // The // step finds the property at any depth under customerADT; the first match is used.
      XmlNode customerDescription=cdaDocument.SelectSingleNode("/hl7:ClinicalDocument/mm:customerADT//mm:property[@key='CustomerDescription']/@value", nsmgr);
      if (customerDescription==null)
        return "unknown customer";
      else
        return customerDescription.InnerText.Trim();
    }

    public static AnyModalCds.JobStatus getJobStatus(ServerAccess serverAccess, string jobId) {
      AnyModalCds.JobStatus jobStatus=serverAccess.getJobControl().getStatus(AnyModalCds.ObjectIdTools.construct(jobId));
      return jobStatus;
    }

    public static string uppercaseFirstChar(string txt) {
      // For example, "abc" becomes "Abc". An empty string makes Substring throw.
      return txt.Substring(0, 1).ToUpper()+txt.Substring(1);
    }

    /// <summary>
    /// Walks directories depth-first using an explicit stack. fileName, when given, is a search
    /// pattern for files. When it is null, directories are also added to the result.
    /// </summary>
    public static ArrayList listFilesRec(string rootDir, string fileName) { // fileName optional
      ArrayList result=new ArrayList();
      if (!System.IO.Directory.Exists(rootDir))
        return result;
      ArrayList dirTodo=new ArrayList();
      dirTodo.Add(rootDir);

      while (dirTodo.Count>0) {
        // Takes the last entry, so the most recently found directory is processed next.
        string curDir=(string) dirTodo[dirTodo.Count-1];
        dirTodo.RemoveAt(dirTodo.Count-1);
        
        string [] files=fileName!=null?System.IO.Directory.GetFiles(curDir,fileName):System.IO.Directory.GetFiles(curDir);
        foreach(string f in files)
          result.Add(f);
        
        string [] dirs=System.IO.Directory.GetDirectories(curDir, "*"); // if we ask for files with wildcard, we don't get dirs any more
        foreach(string dir in dirs) {
          dirTodo.Add(dir);
          if (fileName==null)
            result.Add(dir);
        }
      }

      return result;
    }
  }
}
