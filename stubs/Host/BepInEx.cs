// Plain stand-in for BepInEx, the mod loader that hosts the plug-in: only what Plugin uses.
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public sealed class BepInPlugin : Attribute
    {
        public readonly string GUID, Name;

        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string guid, DependencyFlags flags) { }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected readonly ManualLogSource Logger;
        protected readonly ConfigFile Config;

        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile($"BepInEx/config/{info.GUID}.cfg");
        }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        private readonly string _name;

        public ManualLogSource(string name) { _name = name; }

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{_name}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{_name}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error  :{_name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public sealed class ConfigFile
    {
        private readonly string[] _lines;

        public ConfigFile(string path) { _lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0]; }

        /// <summary>
        /// The description is ignored and nothing is written back, whereas BepInEx's ConfigFile
        /// saves the file with each bound setting; here a missing file or an absent key simply
        /// keeps the default.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            string current = null;
            foreach (string line in _lines)
            {
                if (line.StartsWith("[")) current = line.Trim('[', ']', ' ');
                else if (current == section && line.Split('=') is [var name, var value] && name.Trim() == key)
                    entry.Value = (T)Convert.ChangeType(value.Trim(), typeof(T));
            }
            return entry;
        }
    }
}
