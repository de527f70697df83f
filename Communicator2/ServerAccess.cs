using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Communicator2
{
	/// <summary>
	/// This class is used by ServerCreationThingy and
	/// dictation-controller to remember the last
	/// server to which we logged in, so that we can
	/// offer to log in to the same server again next time we start
	/// the app; the password is asked for again.
	/// </summary>
	[Serializable]
	public class ServerAccess:ISerializable
	{
		private string userId;
		private string userPwd;
		private string serverUrlPrefix;
		private string domain;

		/// <summary>
		/// Called when deserializing; each key must match a name written by GetObjectData or
		/// GetValue throws.
		/// </summary>
		public ServerAccess (SerializationInfo info, StreamingContext ctxt)
		{
		 
			int version=(int)info.GetValue ("version", typeof (int));
			// Only version 0 is understood; any other stored version number aborts loading with an
			// exception.
			if(version!=0)
			{
			  throw new Exception ("ServerAccess unexpected serialization version number "+version);
			}
			userId=(string)info.GetValue ("userId", typeof (string));
			userPwd=(string)info.GetValue ("userPwd", typeof (string));
			serverUrlPrefix=(string)info.GetValue ("serverUrlPrefix", typeof (string));
			domain=(string)info.GetValue ("domain", typeof (string));
		}

		/// <summary>
		/// Writes a version number first so the reading constructor can reject layouts it does not
		/// know. The password is not kept: its value is written as null, which the reading
		/// constructor still takes.
		/// </summary>
		public void GetObjectData (SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue ("version", 0);
			info.AddValue ("userId", userId);
			info.AddValue ("userPwd", (string)null);
			info.AddValue ("serverUrlPrefix", serverUrlPrefix);
			info.AddValue ("domain", domain);
		}



	} //end of class ServerAccess
} // end of namespace Communicator2
