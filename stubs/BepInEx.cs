// Stand-in for the BepInEx mod loader and the UnityEngine it runs in: only what the plugin calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour { }
}

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID;
        public BepInPlugin(string guid, string name, string version) { GUID = guid; }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { SoftDependency = 2 }
        /// <summary>
        /// The arguments are ignored here, while BepInEx keeps the GUID and flags and its
        /// chainloader uses them to order plugins.
        /// </summary>
        public BepInDependency(string guid, DependencyFlags flags) { }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public Configuration.ConfigFile Config = new Configuration.ConfigFile();
        protected Logging.ManualLogSource Logger = new Logging.ManualLogSource();
    }

    public class PluginInfo
    {
        public BaseUnityPlugin Instance;
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos = new Dictionary<string, PluginInfo>();

        // Loads the given plugins in order, as the host does: create, register by GUID, call Awake.
        public static void Load(params Type[] plugins)
        {
            PluginInfos.Clear();
            foreach (Type type in plugins)
            {
                BaseUnityPlugin plugin = (BaseUnityPlugin)Activator.CreateInstance(type);
                PluginInfos[type.GetCustomAttribute<BepInPlugin>().GUID] = new PluginInfo { Instance = plugin };
                type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(plugin, null);
            }
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value;
    }

    public class ConfigFile
    {
        readonly Dictionary<string, object> entries = new Dictionary<string, object>();

        /// <summary>
        /// Entries live only in memory and the description is dropped, unlike BepInEx, which saves
        /// them to a config file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string id = section + "." + key;
            if (!entries.TryGetValue(id, out object entry))
            {
                entries[id] = entry = new ConfigEntry<T> { Value = defaultValue };
            }
            return (ConfigEntry<T>)entry;
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public void LogInfo(object data) { Console.WriteLine("[Info] " + data); }
        public void LogWarning(object data) { Console.WriteLine("[Warning] " + data); }
    }
}
