// Stand-in for the Android platform (not Mono.Android): shared preferences kept in XML files like Android's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
    public interface ISharedPreferences : IJavaObject
    {
        ISharedPreferencesEditor Edit();

        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();
    }

    /// <summary>
    /// One instance per file, holding typed values; reading a key as another type throws
    /// ClassCastException, as on Android.
    /// </summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> instances = new Dictionary<string, SharedPreferences>();

        private readonly string path;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private SharedPreferences(string path)
        {
            this.path = path;
            if (File.Exists(path))
            {
                foreach (var element in XDocument.Load(path).Root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    // Only string, int and boolean elements are loaded here; long, float and set
                    // entries, which Android also reads from this XML file, are skipped.
                    switch (element.Name.LocalName)
                    {
                        case "string": values[name] = element.Value; break;
                        case "int": values[name] = int.Parse((string)element.Attribute("value"), CultureInfo.InvariantCulture); break;
                        case "boolean": values[name] = (string)element.Attribute("value") == "true"; break;
                    }
                }
            }
        }

        public static SharedPreferences Get(string path)
        {
            lock (instances)
            {
                if (!instances.TryGetValue(path, out var preferences) || !File.Exists(path) && preferences.values.Count > 0)
                    instances[path] = preferences = new SharedPreferences(path);
                return preferences;
            }
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return Get(key, defValue);
        }

        public int GetInt(string key, int defValue)
        {
            return Get(key, defValue);
        }

        public string GetString(string key, string defValue)
        {
            return Get(key, defValue);
        }

        private T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out var value))
                    return defValue;
                if (!(value is T typed))
                    throw new Java.Lang.ClassCastException(value.GetType().Name + " cannot be cast to " + typeof(T).Name);
                return typed;
            }
        }

        private void Save()
        {
            var root = new XElement("map");
            lock (values)
            {
                foreach (var pair in values)
                {
                    switch (pair.Value)
                    {
                        case string s: root.Add(new XElement("string", new XAttribute("name", pair.Key), s)); break;
                        case int i: root.Add(new XElement("int", new XAttribute("name", pair.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture)))); break;
                        case bool b: root.Add(new XElement("boolean", new XAttribute("name", pair.Key), new XAttribute("value", b ? "true" : "false"))); break;
                    }
                }
            }
            new XDocument(root).Save(path);
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences preferences;
            private readonly List<Action<Dictionary<string, object>>> changes = new List<Action<Dictionary<string, object>>>();

            public Editor(SharedPreferences preferences)
            {
                this.preferences = preferences;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                changes.Add(v => v[key] = value);
                return this;
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                changes.Add(v => v[key] = value);
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes.Add(v =>
                {
                    if (value == null)
                        v.Remove(key);
                    else
                        v[key] = value;
                });
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                changes.Add(v => v.Remove(key));
                return this;
            }

            /// <summary>
            /// Applies the changes and writes the file before returning.
            /// </summary>
            public bool Commit()
            {
                lock (preferences.values)
                {
                    foreach (var change in changes)
                        change(preferences.values);
                }
                changes.Clear();
                preferences.Save();
                // Always returns true here; if writing the file fails, the exception from Save
                // propagates, whereas Android's commit returns false.
                return true;
            }
        }
    }
}
