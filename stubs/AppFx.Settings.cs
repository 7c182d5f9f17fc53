// Stand-in for the maker's DVDVideoSoft.AppFx library (no registry serves it): logging, the
// settings file, props over the registry, themes and cultures, with the members the program calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
using Microsoft.Win32;

namespace DVDVideoSoft.AppFx
{
    /// <summary>
    /// Supplies the settings and services the frame builds on. LogWriter drops lines below its
    /// level, always writes errors, and appends under a lock to a file or, with no path, to the
    /// error stream. PropertyManager takes the "add" entries of appSettings and always adds the
    /// program path under AppPath. PropsProvider copies a registry snapshot once and remembers the
    /// keys Set since then, so SaveTo writes only those. RegistryPropsWriter stores bool as DWORD 0
    /// or 1, int as DWORD, string[] as MultiString and the rest as text, and skips null.
    /// ThemeLoader reads key=value lines, skipping lines that start with "#". LocalizationManager
    /// starts from the saved culture or "en" and calls Before, Set and AfterSetCulture on each form
    /// in the order the forms were added.
    /// </summary>
    public interface ILogWriter
    {
        bool IsTraceEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsErrorEnabled { get; }
        void Trace(string message);
        void Debug(string message);
        void Info(string message);
        void Error(string message);
    }

    /// <summary>Appends log lines to a file, or to the error stream when no file is given.</summary>
    public class LogWriter : ILogWriter
    {
        public enum Level { Trace, Debug, Info, Error }

        readonly string path;
        readonly Level level;
        readonly object sync = new object();

        public LogWriter(string path, Level level)
        {
            this.path = path;
            this.level = level;
        }

        public bool IsTraceEnabled { get { return level <= Level.Trace; } }
        public bool IsDebugEnabled { get { return level <= Level.Debug; } }
        public bool IsInfoEnabled { get { return level <= Level.Info; } }
        public bool IsErrorEnabled { get { return true; } }
        public void Trace(string message) { Write(Level.Trace, message); }
        public void Debug(string message) { Write(Level.Debug, message); }
        public void Info(string message) { Write(Level.Info, message); }
        public void Error(string message) { Write(Level.Error, message); }

        void Write(Level at, string message)
        {
            if (at < level)
                return;
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, at.ToString().ToUpperInvariant(), message);
            lock (sync)
            {
                if (path == null)
                    Console.Error.WriteLine(line);
                else
                    File.AppendAllText(path, line + Environment.NewLine);
            }
        }
    }

    /// <summary>The program's settings file (its appSettings), by key.</summary>
    public class PropertyManager
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public PropertyManager(string configFile, string appPath)
        {
            if (File.Exists(configFile))
                foreach (XElement add in XDocument.Load(configFile).Descendants("appSettings").Elements("add"))
                    values[(string)add.Attribute("key")] = (string)add.Attribute("value");
            values[Defs.PN.AppPath.ToString()] = appPath;
        }

        public string this[string key]
        {
            get { string value; return values.TryGetValue(key, out value) ? value : null; }
        }

        /// <summary>An instance of the type that the setting names.</summary>
        public object GetCodeObject(string key)
        {
            string typeName = this[key];
            return string.IsNullOrEmpty(typeName) ? null : Activator.CreateInstance(Type.GetType(typeName, true));
        }
    }

    public interface IPropsReader
    {
        IDictionary<string, object> ReadAll();
    }

    public interface IPropsWriter
    {
        void Write(string key, object value);
    }

    public interface IPropsSaveToHelper
    {
        void SaveTo(IPropsWriter writer);
    }

    public class RegistryPropsReader : IPropsReader
    {
        readonly string keyPath;

        public RegistryPropsReader(string keyPath) { this.keyPath = keyPath; }

        public IDictionary<string, object> ReadAll()
        {
            var values = new Dictionary<string, object>();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
                if (key != null)
                    foreach (string name in key.GetValueNames())
                        values[name] = key.GetValue(name);
            return values;
        }
    }

    public class RegistryPropsWriter : IPropsWriter
    {
        readonly string keyPath;

        public RegistryPropsWriter(string keyPath) { this.keyPath = keyPath; }

        public void Write(string key, object value)
        {
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                if (value is bool)
                    regKey.SetValue(key, (bool)value ? 1 : 0, RegistryValueKind.DWord);
                else if (value is int)
                    regKey.SetValue(key, value, RegistryValueKind.DWord);
                else if (value is string[])
                    regKey.SetValue(key, value, RegistryValueKind.MultiString);
                else if (value != null)
                    regKey.SetValue(key, value.ToString(), RegistryValueKind.String);
            }
        }
    }

    /// <summary>Named values, read from a reader and saved to a writer.</summary>
    public class PropsProvider : IPropsSaveToHelper
    {
        readonly Dictionary<string, object> values;
        readonly HashSet<string> changed = new HashSet<string>();

        public PropsProvider(IPropsReader reader)
        {
            values = new Dictionary<string, object>(reader.ReadAll());
        }

        public bool ContainsKey(string key) { return values.ContainsKey(key); }

        public void Set(string key, object value)
        {
            values[key] = value;
            changed.Add(key);
        }

        public object Get(string key)
        {
            object value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public T Get<T>(string key, T defaultValue)
        {
            object value = Get(key);
            if (value is T)
                return (T)value;
            try
            {
                return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public string GetString(string key) { return Get<string>(key, null); }

        /// <summary>Throws when the value is missing or not a number.</summary>
        public int GetInt(string key) { return Convert.ToInt32(Get(key), CultureInfo.InvariantCulture); }

        /// <summary>Writes the values set since they were read.</summary>
        public void SaveTo(IPropsWriter writer)
        {
            foreach (string key in changed)
                writer.Write(key, values[key]);
        }
    }

    /// <summary>Direct access to the program's registry key.</summary>
    public class RegistryHelper
    {
        readonly string keyPath;

        public RegistryHelper(string keyPath) { this.keyPath = keyPath; }

        /// <summary>Writes the value; a failure is logged, not thrown.</summary>
        public bool SetValueSafe(string name, object value)
        {
            try
            {
                new RegistryPropsWriter(keyPath).Write(name, value);
                return true;
            }
            catch (Exception ex)
            {
                LocalizableForm.Log.Error("Cannot write " + name + " to the registry: " + ex.Message);
                return false;
            }
        }

        public object GetValue(string name)
        {
            object value;
            return new RegistryPropsReader(keyPath).ReadAll().TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>Reads a theme file (key=value lines) from the program's Themes folder.</summary>
    public class ThemeLoader
    {
        public const string Extension = ".theme";
        readonly string folder;
        readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public ThemeLoader(string folder) { this.folder = folder; }

        public bool Loaded { get; private set; }
        public string Name { get; private set; }
        public bool IsBorderless { get { return Loaded && FormattingFunctions.IsTrueValue(GetProperty("Borderless")); } }

        public string[] AvailableThemes
        {
            get
            {
                return Directory.Exists(folder)
                    ? Directory.GetFiles(folder, "*" + Extension).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray()
                    : new string[0];
            }
        }

        public bool Load(string name)
        {
            string file = Path.Combine(folder, name + Extension);
            if (string.IsNullOrEmpty(name) || !File.Exists(file))
                return false;
            properties.Clear();
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.StartsWith("#"))
                    properties[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            Name = name;
            Loaded = true;
            return true;
        }

        public string GetProperty(string key)
        {
            string value;
            return properties.TryGetValue(key, out value) ? value : null;
        }
    }

    /// <summary>Applies the UI culture to every registered form and keeps it in the registry.</summary>
    public class LocalizationManager
    {
        readonly List<ILocalizable> forms = new List<ILocalizable>();
        readonly RegistryHelper registry;

        public LocalizationManager(RegistryHelper registry)
        {
            this.registry = registry;
            string saved = registry.GetValue(Defs.PN.CurrentCulture.ToString()) as string;
            CurrentCulture = string.IsNullOrEmpty(saved) ? CultureInfo.GetCultureInfo("en") : CultureInfo.GetCultureInfo(saved);
        }

        public CultureInfo CurrentCulture { get; private set; }

        /// <summary>The neutral language and each language whose satellite folder ships beside the program.</summary>
        public static string[] GetAvailableCultures()
        {
            string dir = Path.GetDirectoryName(typeof(LocalizationManager).Assembly.Location);
            var cultures = new List<string> { "en" };
            foreach (string sub in Directory.GetDirectories(dir))
                if (Directory.GetFiles(sub, "*.resources.dll").Length > 0)
                    cultures.Add(Path.GetFileName(sub));
            return cultures.ToArray();
        }

        public void Add(ILocalizable form)
        {
            if (form != null && !forms.Contains(form))
                forms.Add(form);
        }

        public void ApplyCultureForAll(string culture)
        {
            CurrentCulture = CultureInfo.GetCultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = CurrentCulture;
            foreach (ILocalizable form in forms.ToArray())
            {
                form.BeforeSetCulture();
                form.SetCulture(culture);
                form.AfterSetCulture();
            }
        }

        public void WriteCurrentCulture()
        {
            registry.SetValueSafe(Defs.PN.CurrentCulture.ToString(), CurrentCulture.Name);
        }
    }

    /// <summary>The extender used when no extension is installed: it acts on nothing.</summary>
    public class DummyExtender : IAppExtender
    {
        public object DoAction(string action, object sender, object arg1, object arg2) { return null; }
    }

    public static class Controller
    {
        public const string UI_EN = "UI_";
    }
}
