/*
 * Checks the settings base through a subclass that keeps its values in a plain dictionary. The
 * base holds the defaults passed to Initialize and replaces them with pairs from Load. It raises
 * SettingChanging before a change and PropertyChanged after it, and it lets a SettingsSaving
 * handler stop Save from handing the values to the subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Cyrodor.FileSystem.Tests
{
    public class ApplicationSettingsBaseTests
    {
        [Fact]
        public void LoadsChangesAndSavesSettings()
        {
            // Obsolete has no default, so it must be dropped when the store is loaded.
            var store = new Dictionary<string, object> { { "Language", "fr" }, { "Obsolete", 1 } };
            var settings = new KaraokeSettings(store);

            // Stored values replace the defaults; stored keys without a default are ignored.
            Assert.Equal("fr", settings.Language);
            // The store has no Volume, so the default of 80 stays.
            Assert.Equal(80, settings.Volume);
            // Reading a key with no default throws KeyNotFoundException; writing one throws
            // ArgumentOutOfRangeException, as the next test shows.
            Assert.Throws<KeyNotFoundException>(() => settings["Obsolete"]);

            var changed = new List<string>();
            settings.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);
            settings.Volume = 50;
            // Language already holds fr, so setting it again raises no PropertyChanged.
            settings.Language = "fr";
            settings.Save();

            Assert.Equal(new[] { "Volume" }, changed);
            // A second instance over the same store sees 50, so Save wrote the value through.
            Assert.Equal(50, new KaraokeSettings(store).Volume);
        }

        [Fact]
        public void CancelledChangesAndSavesKeepTheOldValues()
        {
            var store = new Dictionary<string, object>();
            var settings = new KaraokeSettings(store);
            var changed = new List<string>();
            settings.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);
            // Volume is the only setting changed in this test, so the cast to int holds.
            settings.SettingChanging += (sender, args) => args.Cancel = (int)args.NewValue > 100;
            settings.SettingsSaving += (sender, args) => args.Cancel = true;

            settings.Volume = 150;
            settings.Save();

            // The change to 150 was cancelled, so the default stays and no PropertyChanged is
            // raised.
            Assert.Equal(80, settings.Volume);
            Assert.Empty(changed);
            // The store stays empty: the cancelled Save wrote nothing, and construction never
            // writes the defaults.
            Assert.Empty(store);
            Assert.Throws<ArgumentOutOfRangeException>(() => settings["Theme"] = "dark");
        }

        [Fact]
        public void ReloadAppliesStoredValuesAsChanges()
        {
            var store = new Dictionary<string, object>();
            var settings = new KaraokeSettings(store);
            var events = new List<string>();
            settings.PropertyChanged += (sender, args) => events.Add(args.PropertyName);
            settings.SettingsLoaded += (sender, args) => events.Add("loaded");

            store["Volume"] = 20;
            // Reload applies the stored 20 as a change, so PropertyChanged comes before
            // SettingsLoaded.
            settings.Reload();
            Assert.Equal(20, settings.Volume);

            // Reset restores the default of 80 with one more PropertyChanged and no
            // SettingsLoaded.
            settings.Reset();
            Assert.Equal(80, settings.Volume);
            Assert.Equal(new[] { "Volume", "loaded", "Volume" }, events);
        }

        /// <summary>
        /// Settings kept in a key/value store, as a platform would keep them in its preferences.
        /// </summary>
        private class KaraokeSettings : ApplicationSettingsBase
        {
            /// <summary>
            /// The store must be set before Initialize, because the stored values seen right after
            /// construction can only come from Load, and Load reads this field.
            /// </summary>
            public KaraokeSettings(Dictionary<string, object> settingsStore)
            {
                store = settingsStore;
                Initialize(new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("Volume", 80),
                    new KeyValuePair<string, object>("Language", "en")
                });
            }

            public string Language
            {
                get { return (string)this["Language"]; }
                set { this["Language"] = value; }
            }

            public int Volume
            {
                get { return (int)this["Volume"]; }
                set { this["Volume"] = value; }
            }

            protected override IEnumerable<KeyValuePair<string, object>> Load()
            {
                // The copy includes keys with no default, and the base ignores them.
                return store.ToList();
            }

            protected override void Save(IEnumerable<KeyValuePair<string, object>> list)
            {
                // Save overwrites only the keys it is given, so other pairs in the store, such as
                // Obsolete, are left alone.
                foreach (var setting in list)
                {
                    store[setting.Key] = setting.Value;
                }
            }

            private readonly Dictionary<string, object> store;
        }
    }
}
