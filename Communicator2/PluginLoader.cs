using System;
using System.Reflection;
using System.IO;
using DradeRo;

namespace Communicator2
{  
  public class PluginLoader
  {

    /**
     * Spawns an instance of the requested class (which must implement the Plugin interface).
     *
     * The plugin must have a public no-arg constructor.
     */
    public static object getInstance(PluginLocation location, UserCredentials userCredentials) {
      Type pluginType = null;

      if (location.assemblyName != null) {

        // A relative assembly name is resolved against the executable's directory, not the current
        // working directory.
        // Joined with the platform's separator, the path of an assembly the client has loaded
        // already is the same, so LoadFile gives that copy, with its statics.
        string assemblyPath = Path.IsPathRooted(location.assemblyName) ? location.assemblyName :
        Path.Combine(Util.getExeDir(), location.assemblyName);
        // attempt to load an old-style assembled callout
        Assembly assembly = Assembly.LoadFile(assemblyPath);
        pluginType = assembly.GetType(location.className);
        if (pluginType == null) {
          throw new Exception("could not find plugin '" + location.className + "' in " + location.assemblyName);
        }

      } else {

        // attempt to find a new-style EMR callout
        // class names must be globally unique since we kill the assembly name.
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        // The first loaded assembly that defines the class wins, so a duplicate full class name
        // elsewhere is silently ignored.
        foreach (Assembly assembly in assemblies) {
          pluginType = assembly.GetType(location.className);
          if (pluginType != null) {
            break;
          }
        }
        if (pluginType == null) {
          throw new Exception("could not find plugin '" + location.className + "' in loaded assemblies");
        }
        
      }

      // instantiate the plugin
      ConstructorInfo constructorInfo = pluginType.GetConstructor(Type.EmptyTypes);
      if (constructorInfo == null) {
        throw new Exception("plugin '" + location.className + "' lacks public constructor");
      }
      object plugin = null;
      try {
        plugin = constructorInfo.Invoke(null);
      }
      catch (Exception ex) {
        // Only the inner message is kept; the original exception and its stack trace are dropped.
        throw new Exception("plugin exception when calling constructor for " + location.className + ": " + ex.Message);
      }
      // The type check happens after construction, so the constructor of a non-plugin class still
      // runs.
      if (!(plugin is DradeRo.Plugin)) {
        throw new Exception("plugin " + location.className + " doesnt implement DradeRo.Plugin");
      }
      // Credentials are handed over before the plugin is returned, so callers always get a plugin
      // that already has them.
      ((DradeRo.Plugin)plugin).setCredentials(userCredentials);
      return plugin;
    }

    public static PluginLocation parseLocationString(string configSetting) {
      PluginLocation location = new PluginLocation();
      // Only the first '#' splits the setting; "a.dll#b#c" gives assembly "a.dll" and class "b#c".
      int hashmarkIdx = configSetting.IndexOf("#");
      if (hashmarkIdx == -1) {
        location.className = configSetting;
        location.assemblyName = null;
      } else {
        // A leading '#' yields an empty assembly name rather than null, so the assembly branch is
        // taken.
        location.assemblyName = configSetting.Substring(0, hashmarkIdx);
        location.className = configSetting.Substring(hashmarkIdx + 1);
      }
      return location;
    }

  }

  /// <summary>
  /// A null assemblyName means the class is searched in assemblies already loaded.
  /// </summary>
  public class PluginLocation {
    public string assemblyName;
    public string className;
  }

}
