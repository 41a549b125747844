using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Cyrodor.FileSystem
{
    /// <summary>Abstract class of settings access.</summary>
    /// <remarks>
    /// This class is based on the System.Configuration.ApplicationSettingsBase class.
    /// Because, PCL (Portable Class Library) does not support the System.Configuration.ApplicationSettingsBase class.
    /// </remarks>
    public abstract class ApplicationSettingsBase : INotifyPropertyChanged
    {
        /// <summary>The list of setting of application is stored.</summary>
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        /// <summary>The list of setting default values of application is stored.</summary>
        private List<KeyValuePair<string, object>> initialProperties;

        /// <summary> Occurs when a property change value.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Occurs when application settings are attempting to save.</summary>
        public event SettingsSavingEventHandler SettingsSaving;

        /// <summary>Occurs after the application settings are reloaded.</summary>
        public event SettingsLoadedEventHandler SettingsLoaded;

        /// <summary>Occurs when properties of application settings are attempting to change value.</summary>
        public event SettingChangingEventHandler SettingChanging;

        /// <summary>Gets or sets the value of the property with the specified name.</summary>
        /// <param name="propertyName">The name of the setting property to access.</param>
        /// <returns>The value of the property with the specified name.</returns>
        public object this[string propertyName]
        {
            get
            {
                // An unknown name throws KeyNotFoundException.
                return this.properties[propertyName];
            }
            set
            {
                object oldValue;
                // Only keys supplied to Initialize can be set. New keys cannot be added through
                // the indexer.
                if (this.properties.TryGetValue(propertyName, out oldValue))
                {
                    // Assigning a value equal to the current one raises no events.
                    if (!object.Equals(oldValue, value))
                    {
                        var e = new SettingChangingEventArgs(propertyName, value);
                        this.OnSettingChanging(e);
                        // A cancelled change keeps the old value and raises no PropertyChanged.
                        if (!e.Cancel)
                        {
                            this.properties[propertyName] = value;

                            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
                        }
                    }
                    return;
                }

                throw new ArgumentOutOfRangeException("value", "There are no properties associated with the current key.");
            }
        }

        /// <summary>Initializes setting.</summary>
        /// <param name="value">The list of settings.</param>
        public void Initialize(List<KeyValuePair<string, object>> value)
        {
            // Initialization is allowed only once. The list reference is kept so that Reset can
            // restore these defaults.
            if (this.initialProperties != null)
            {
                throw new NotSupportedException("The ApplicationSettings has been already initialized.");
            }

            this.initialProperties = value;

            foreach (var setting in value)
            {
                // A duplicate key in the defaults makes Add throw an ArgumentException.
                this.properties.Add(setting.Key, setting.Value);
            }

            // Stored values are written straight into the dictionary, so no SettingChanging or
            // PropertyChanged event fires during initialization. Stored keys that are not among
            // the defaults are ignored.
            var storedSettings = this.Load();
            if (storedSettings != null)
            {
                foreach (var setting in storedSettings)
                {
                    if (this.properties.ContainsKey(setting.Key))
                        this.properties[setting.Key] = setting.Value;
                }
            }
        }

        /// <summary>Loads the most recently saved application settings values for a Stingray.FileSystem.ApplicationSettingsBase class.</summary>
        public void Reload()
        {
            var storedSettings = this.Load();
            if (storedSettings != null)
            {
                foreach (var setting in storedSettings)
                {
                    // Unlike Initialize, this goes through the indexer, so each differing value
                    // raises SettingChanging, may be cancelled, and then raises PropertyChanged.
                    if (this.properties.ContainsKey(setting.Key))
                        this[setting.Key] = setting.Value;
                }
            }

            // Raised even when Load returns null and no value changed.
            this.OnSettingsLoaded(new SettingsLoadedEventArgs());
        }

        /// <summary>Restores the values of all settings to their defaults.</summary>
        public void Reset()
        {
            // Goes through the indexer, so events fire only for settings whose current value
            // differs from the default.
            foreach (var setting in this.initialProperties)
            {
                this[setting.Key] = setting.Value;
            }
        }

        /// <summary>Stores the current values of the application settings.</summary>
        public void Save()
        {
            var e = new CancelEventArgs(false);
            this.OnSettingsSaving(e);
            if (!e.Cancel)
            {
                // A list of the pairs taken at this point is passed to the derived Save.
                this.Save(this.properties.ToList());
            }
        }

        /// <summary>Raised when a setting's property is changed.</summary>
        /// <param name="e">A System.ComponentModel.PropertyChangedEventArgs that contains the event data.</param>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied to a local so that an unsubscribe between the check and the
            // call cannot leave it null.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>Raised when an application settings is changing.</summary>
        /// <param name="e">An Stingray.FileSystem.SettingChangingEventArgs that contains the event data.</param>
        private void OnSettingChanging(SettingChangingEventArgs e)
        {
            if (this.SettingChanging != null)
                this.SettingChanging(this, e);
        }

        /// <summary>Raised after application settings are loaded.</summary>
        /// <param name="e">An Stingray.FileSystem.SettingsLoadedEventArgs that contains the event data.</param>
        private void OnSettingsLoaded(SettingsLoadedEventArgs e)
        {
            if (this.SettingsLoaded != null)
                this.SettingsLoaded(this, e);
        }

        /// <summary>Raised before application settings are saved.</summary>
        /// <param name="e">A System.ComponentModel.CancelEventArgs that contains the event data.</param>
        private void OnSettingsSaving(CancelEventArgs e)
        {
            if (this.SettingsSaving != null)
                this.SettingsSaving(this, e);
        }

        /// <summary>When overridden in a derived class, loaded property of settings.</summary>
        /// <returns>The property of settings.</returns>
        protected abstract IEnumerable<KeyValuePair<string, object>> Load();

        /// <summary>When overridden in a derived class, saving property of settings.</summary>
        /// <param name="list">The property of settings.</param>
        protected abstract void Save(IEnumerable<KeyValuePair<string, object>> list);
    }
}
