// Stand-in for the BepInEx 6 IL2CPP mod loader, a host program that can't be had here: the plugin
// attribute, the base class that gives a plugin its log and its settings file, and that file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPluginAttribute : Attribute
    {
        public BepInPluginAttribute(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }
        public string Name { get; }
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        /// <summary>As the loader does: the log is named after the plugin, the settings file after its GUID.</summary>
        protected BasePlugin()
        {
            BepInPluginAttribute info = GetType().GetCustomAttribute<BepInPluginAttribute>();
            Log = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        public ManualLogSource Log { get; }
        public ConfigFile Config { get; }

        public abstract void Load();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _sourceName;

        public ManualLogSource(string sourceName) => _sourceName = sourceName;

        public void LogInfo(object data) => Write("Info", data);
        public void LogWarning(object data) => Write("Warning", data);
        public void LogError(object data) => Write("Error", data);

        private void Write(string level, object data) => Console.WriteLine($"[{level}: {_sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// A settings file of [Section] headers, "## description" comments and "Key = value" lines.
    /// </summary>
    public class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<string, string> _fromFile = new();
        private readonly List<(string Section, string Key, string Description, string Value)> _bound = new();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line[1..^1].Trim();
                else if (equals > 0 && !line.StartsWith("#")) _fromFile[section + "\n" + line[..equals].Trim()] = line[(equals + 1)..].Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
            => Bind(section, key, defaultValue, configDescription.Description);

        /// <summary>The file's value for the key when it has one, else the default; then the file is written anew.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            if (_fromFile.TryGetValue(section + "\n" + key, out string text))
                entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            _bound.Add((section, key, description, Convert.ToString(entry.Value, CultureInfo.InvariantCulture).ToLowerInvariant()));

            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllLines(_path, _bound.GroupBy(b => b.Section).SelectMany(group =>
                group.SelectMany(b => new[] { "", "## " + b.Description, b.Key + " = " + b.Value })
                    .Prepend("[" + group.Key + "]").Append("")));
            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public abstract class AcceptableValueBase
    {
    }

    public class AcceptableValueRange<T> : AcceptableValueBase
    {
        public AcceptableValueRange(T minValue, T maxValue)
        {
        }
    }
}
