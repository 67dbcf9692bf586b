// Stand-in for the analytics host's preferences: one instance per preference type, its values read
// from a preferences file ("Category.SubCategory.Name=value" lines) and written back by Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spotfire.Dxp.Framework.Preferences;

namespace Spotfire.Dxp.Framework.Preferences
{
    public enum PreferencePersistenceScope
    {
        Local,
        Server,
        TrustedGlobalOverridable
    }

    public enum PreferenceUsage
    {
        SingleUser,
        UserGroup,
        FinalValue
    }

    public abstract class PreferenceProperty
    {
        protected PreferenceProperty(string p_name)
        {
            Name = p_name;
        }

        public string Name { get; }

        internal abstract string Text { get; set; }
    }

    public class PreferenceProperty<T> : PreferenceProperty
    {
        public PreferenceProperty(string p_name, string p_version, PreferencePersistenceScope p_scope, PreferenceUsage p_usage)
            : this(p_name, p_version, p_scope, p_usage, default(T))
        {
        }

        /// <summary>
        /// Version, persistence scope and usage are ignored in this stub, so every value lives in
        /// the one preferences file. The host uses the scope to decide whether a value is kept
        /// locally or on the server.
        /// </summary>
        public PreferenceProperty(string p_name, string p_version, PreferencePersistenceScope p_scope, PreferenceUsage p_usage, T p_defaultValue)
            : base(p_name)
        {
            Value = p_defaultValue;
        }

        public T Value { get; set; }

        internal override string Text
        {
            get { return Value == null ? string.Empty : Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture); }
            set { Value = (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture); }
        }
    }

    public class PreferenceManager
    {
        private readonly Dictionary<Type, Application.Extension.CustomPreference> _preferences = new Dictionary<Type, Application.Extension.CustomPreference>();

        public PreferenceManager(string p_file)
        {
            File = p_file;
        }

        /// <summary>
        /// The preferences file.
        /// </summary>
        public string File { get; }

        public T GetPreference<T>() where T : Application.Extension.CustomPreference
        {
            lock (_preferences)
            {
                Application.Extension.CustomPreference preference;
                if (!_preferences.TryGetValue(typeof(T), out preference))
                {
                    preference = (T)Activator.CreateInstance(typeof(T));
                    preference.Manager = this;
                    Dictionary<string, string> values = Read();
                    foreach (PreferenceProperty property in preference.Properties)
                    {
                        string text;
                        if (values.TryGetValue(Key(preference, property), out text))
                        {
                            property.Text = text;
                        }
                    }
                    _preferences[typeof(T)] = preference;
                }
                return (T)preference;
            }
        }

        internal void Save(Application.Extension.CustomPreference p_preference)
        {
            lock (_preferences)
            {
                Dictionary<string, string> values = Read();
                foreach (PreferenceProperty property in p_preference.Properties)
                {
                    values[Key(p_preference, property)] = property.Text;
                }
                System.IO.File.WriteAllLines(File, values.Select(p_value => p_value.Key + "=" + p_value.Value));
            }
        }

        private static string Key(Application.Extension.CustomPreference p_preference, PreferenceProperty p_property)
        {
            return p_preference.Category + "." + p_preference.SubCategory + "." + p_property.Name;
        }

        private Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (System.IO.File.Exists(File))
            {
                foreach (string line in System.IO.File.ReadAllLines(File))
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0 && !line.TrimStart().StartsWith("#"))
                    {
                        values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
            }
            return values;
        }
    }
}

namespace Spotfire.Dxp.Application.Extension
{
    public abstract class CustomPreference
    {
        internal readonly List<PreferenceProperty> Properties = new List<PreferenceProperty>();

        internal PreferenceManager Manager { get; set; }

        public virtual string Category
        {
            get { return string.Empty; }
        }

        public virtual string SubCategory
        {
            get { return string.Empty; }
        }

        protected PreferenceProperty<T> AddPreference<T>(PreferenceProperty<T> p_property)
        {
            Properties.Add(p_property);
            return p_property;
        }

        /// <summary>
        /// Writes the values to the preferences file of the manager that gave this instance.
        /// </summary>
        public void Save()
        {
            Manager?.Save(this);
        }
    }
}
