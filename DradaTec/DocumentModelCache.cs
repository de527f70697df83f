/*
 * Caches document models on disk inside the "documentModels" resource bundle cache, one
 * binary-serialized file per repository and work type, plus one checksum file per repository.
 * setRepositoryCheckSum is meant to run before models are read: when the stored checksum differs
 * or cannot be read, it stores the new one and deletes the repository's worktypes directory so
 * that models cached under the old checksum are dropped. getDocumentModel returns null on any load
 * failure, and setDocumentModel deletes a partly written file after a failure. Models are wrapped
 * in SerializableDocumentModel, which writes named fields plus a version number, and loading uses
 * a binder that accepts only that wrapper type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using AnyModalCds;
using DradeRo;

namespace DradaTec
{
	public class DocumentModelCache
	{
		ResourceBundleCache cache = ResourceBundleCache.getInstance("documentModels");
		
		public DocumentModelCache()
		{
		}
		
		public void setRepositoryCheckSum(ObjectId dmRepositoryId, int dmRepositoryCheckSum)
		{
			// The checksum file is the cache path of an id whose extension has "/checksum.txt"
			// appended, and resolving the name also refreshes the file's timestamp if it exists.
			string checkSumFile = cache.getCacheFileName(constructOid(dmRepositoryId, "checksum.txt"));

			try
			{
				// A matching checksum only refreshes the timestamp so age-based erasing keeps the
				// file; a read or parse error is logged and handled like a mismatch.
				if (File.Exists(checkSumFile) && readCheckSum(checkSumFile) == dmRepositoryCheckSum)
				{
					File.SetLastWriteTime(checkSumFile, System.DateTime.Now);
					return;
				}
			}
			catch(Exception e)
			{
				Logging.writeLogLine(e);
			}
			writeCheckSum(checkSumFile, dmRepositoryCheckSum);
			
			// Deleting the whole worktypes directory of the repository drops every model cached
			// under the old checksum; a failure here is only logged.
			string workTypeDirName = cache.getCacheFileName(dmRepositoryId) + "/worktypes";
			
			try
			{
				if (Directory.Exists(workTypeDirName))
				{
					Directory.Delete(workTypeDirName, true);
				}
			}
			catch(Exception e)
			{
				Logging.writeLogLine(e);
			}
		}
		
		/// <summary>
		/// Returns the cached model for this repository and work type, or null when the file is
		/// absent, unreadable, of another serialization version or of an unexpected type; a hit
		/// refreshes the file's timestamp.
		/// </summary>
		public DocumentModel getDocumentModel(ObjectId dmRepositoryId, CodedValue workType)
		{
			string fileName = null;
			fileName = cache.getCacheFileName(constructOid(dmRepositoryId, workType));
			try
			{
				if (File.Exists(fileName))
				{
					File.SetLastWriteTime(fileName, System.DateTime.Now);
					using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
					{
						return loadDocumentModel(stream);
					}
				}
			}
			catch(Exception e)
			{
				Logging.writeLogLine(e);
			}
			// If we failed to load the model, return null and hope for the best.
			return null;
		}
		
		public void setDocumentModel(ObjectId dmRepositoryId, CodedValue workType, DocumentModel dm)
		{
			string fileName = null;
			try
			{
				// The path comes from the same constructOid call as in getDocumentModel, so a
				// saved model is found again under the same key.
				fileName = cache.getCacheFileName(constructOid(dmRepositoryId, workType));
				Util.createParentDirs(fileName);
				using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				{
					saveDocumentModel(dm, stream);
				}
			}
			catch(Exception e)
			{
				// A failed write can leave a truncated file, so it is deleted to keep later reads
				// from picking it up; errors during deletion are only logged.
				Logging.writeLogLine(e.ToString());
				try
				{
					if (fileName != null && File.Exists(fileName))
					{
						File.Delete(fileName);
					}
				}
				catch (Exception e2)
				{
					Logging.writeLogLine(e2.ToString());	
				}
			}
		}
		
		private ObjectId constructOid(ObjectId oid, CodedValue workType)
		{
			// For example, extension "R9", codeSystem null and code "ABC" give extension
			// "R9/worktypes/codeSystemNull/ABC".
			return constructOid(oid, "worktypes/"
													 + (workType.codeSystem != null ? workType.codeSystem : "codeSystemNull")
													 + "/" + workType.code);
		}

		private ObjectId constructOid(ObjectId oid, string suffix)
		{
			// A new id is built so the caller's ObjectId is not modified; root stays the same and
			// only the extension gets the suffix.
			ObjectId result = new ObjectId();
			result.root = oid.root;
			result.extension = oid.extension+"/"+suffix;
			return result;
		}
		
		private static void saveDocumentModel(DocumentModel documentModel, FileStream stream)
		{
			// Saving uses the default binder, while loading goes through
			// ShortNameSerializationBinder so files remain readable across assembly version
			// changes.
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			SerializableDocumentModel	serializableDocumentModel = new SerializableDocumentModel(documentModel);
			binaryFormatter.Serialize(stream, serializableDocumentModel);
		}

		private static DocumentModel loadDocumentModel(FileStream stream)
		{
			BinaryFormatter binaryFormatter = newCustomBinaryFormatter();
			SerializableDocumentModel	serializableDocumentModel = (SerializableDocumentModel)binaryFormatter.Deserialize(stream);
			return serializableDocumentModel.documentModel;
		}

		private static BinaryFormatter newCustomBinaryFormatter()
		{
			BinaryFormatter result = new BinaryFormatter();
			
			// Change Binder so that we are not sensitive to assembly version numbers.
			result.Binder = new ShortNameSerializationBinder();
			
			return result;
		}
		
		private static int readCheckSum(string fileName)
		{
			using (TextReader reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read)))
			{
				// Int32.Parse throws on empty or non-numeric content; setRepositoryCheckSum
				// catches that and rewrites the checksum.
				return Int32.Parse(reader.ReadToEnd());
			}
		}
		
		private static void writeCheckSum(string fileName, int checkSum)
		{
			Util.createParentDirs(fileName);
			using (TextWriter writer = new StreamWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write)))
			{
				writer.Write(checkSum);
			}
		}		
	}
	
	/// <summary>
	/// The wrapped model is marked NonSerialized because ISerializable writes it field by field
	/// under named keys; the optional parts are guarded by has* flags so null parts are simply
	/// omitted.
	/// </summary>
	[Serializable()]
	class SerializableDocumentModel : ISerializable
	{
		[NonSerialized()] public DocumentModel documentModel;
	
		public SerializableDocumentModel(DocumentModel dm)
		{
			this.documentModel = dm;
		}
	
		// Deserialization ctor
		public SerializableDocumentModel (SerializationInfo info, StreamingContext ctxt)
    {
			// Only version 0 is accepted; any other value throws, which getDocumentModel logs
			// before returning null.
			int version = (int)info.GetValue("version", typeof(int));
			if (version != 0)
			{
				throw new Exception("JobEdit unexpected serialization version number " + version);
			}
			documentModel = new DocumentModel();
			// Each has* flag must be read before its keys, since GetObjectData writes those keys
			// only when the part was non-null.
			bool hasAuthorSpeciality = (bool)info.GetValue("hasAuthorSpeciality", typeof(bool));
			if (hasAuthorSpeciality)
			{
				documentModel.authorSpeciality = new CodedValue();
				documentModel.authorSpeciality.code = (string)info.GetValue("authorSpeciality.code", typeof(string));
				documentModel.authorSpeciality.codeSystem = (string)info.GetValue("authorSpeciality.codeSystem", typeof(string));
				documentModel.authorSpeciality.displayName = (string)info.GetValue("authorSpeciality.displayName", typeof(string));
			}
			bool hasWorktype = (bool)info.GetValue("hasWorktype", typeof(bool));
			if (hasWorktype)
			{
				documentModel.worktype = new CodedValue();
				documentModel.worktype.code = (string)info.GetValue("worktype.code", typeof(string));
				documentModel.worktype.codeSystem = (string)info.GetValue("worktype.codeSystem", typeof(string));
				documentModel.worktype.displayName = (string)info.GetValue("worktype.displayName", typeof(string));
			}
			documentModel.content = (string)info.GetValue("content", typeof(string));
			documentModel.description = (string)info.GetValue("description", typeof(string));
			bool hasObjectId = (bool)info.GetValue("hasObjectId", typeof(bool));
			if (hasObjectId)
			{
				documentModel.objectId = new ObjectId();
				documentModel.objectId.root = (string)info.GetValue("objectId.root", typeof(string));
				documentModel.objectId.extension = (string)info.GetValue("objectId.extension", typeof(string));
			}
    }

		// Serialization method
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
			// The version written here must match the only value the deserialization constructor
			// accepts.
			int version = 0;
			info.AddValue("version", version);
			info.AddValue("hasAuthorSpeciality", documentModel.authorSpeciality != null);
			if (documentModel.authorSpeciality != null)
			{
				info.AddValue("authorSpeciality.code", documentModel.authorSpeciality.code);
				info.AddValue("authorSpeciality.codeSystem", documentModel.authorSpeciality.codeSystem);
				info.AddValue("authorSpeciality.displayName", documentModel.authorSpeciality.displayName);
			}
			info.AddValue("hasWorktype", documentModel.worktype != null);
			if (documentModel.worktype != null)
			{
				info.AddValue("worktype.code", documentModel.worktype.code);
				info.AddValue("worktype.codeSystem", documentModel.worktype.codeSystem);
				info.AddValue("worktype.displayName", documentModel.worktype.displayName);
			}
			info.AddValue("content", documentModel.content);
			info.AddValue("description", documentModel.description);
			info.AddValue("hasObjectId", documentModel.objectId != null);
			if (documentModel.objectId != null)
			{
				info.AddValue("objectId.root", documentModel.objectId.root);
				info.AddValue("objectId.extension", documentModel.objectId.extension);
			}
    }
	}

	/// <summary>
	/// Resolves serialized type names by short assembly name only, and rejects any type other than
	/// SerializableDocumentModel with a SerializationException.
	/// </summary>
	class ShortNameSerializationBinder : SerializationBinder
	{
		public override Type BindToType( string assemblyName, string typeName )
	  {
			if (typeName != typeof(SerializableDocumentModel).FullName)
			{
				throw new SerializationException("Unexpected type in document model cache: " + typeName);
			}
			Type resultType = null;
			string shortAssemblyName = assemblyName.Split(',')[0];
			System.Reflection.Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
			foreach( System.Reflection.Assembly assembly in assemblies )
			{
        if( shortAssemblyName == assembly.FullName.Split(',')[0] ) 
        { 
					resultType = assembly.GetType(typeName);
          break; 
        }
      }
      // When no loaded assembly matches, the full name with the original assembly string is tried,
      // which can yield null.
      Type boundType = resultType == null ? Type.GetType(String.Format("{0}, {1}", typeName, assemblyName)) : resultType;
      // This second check covers a type found through the fallback lookup; a null result is
      // returned as is.
      if (boundType != null && boundType != typeof(SerializableDocumentModel))
      {
        throw new SerializationException("Unexpected type in document model cache: " + typeName);
      }
      return boundType;
   }
	}
}
