/*
 * Resolves a serialized type by matching only the simple assembly name, the text before the first
 * comma, against assemblies already loaded in the current AppDomain, so the version, culture and
 * key token in the stream are ignored. Util.newCustomBinaryFormatter installs it.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System;


namespace Communicator2
{
    public class ShortNameSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName,
            string typeName)
        {
            // System.Runtime.Serialization.SerializationInfo.AssemblyName's are of the form
            // ":, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null"
            Type res = null;

            string simpleAssemblyName = assemblyName.Split(',')[0];

            Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly assembly in assemblies)
            {
                // The first loaded assembly with that simple name wins, even if it does not
                // contain typeName.
                if (simpleAssemblyName == assembly.FullName.Split(',')[0])
                {
                    res = assembly.GetType(typeName);
                    break;
                }
            }

            // If nothing was found, this falls back to Type.GetType on the full assembly-qualified
            // name, which returns null if that also fails.
            return (res == null)
                ? Type.GetType(String.Format("{0}, {1}", typeName, assemblyName))
                : res;
        }
    }
}
