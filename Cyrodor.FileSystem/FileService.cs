/*
 * Carries event data for settings: a cancellable pending change of one keyed value, and an empty
 * loaded notice.
 */
using System;
using System.ComponentModel;

namespace Cyrodor.FileSystem
{
    public class SettingChangingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Handlers may veto the change through the inherited Cancel flag.
        /// </summary>
        public SettingChangingEventArgs(string settingKey, object newValue)
        {
            this.SettingKey = settingKey;
            this.NewValue = newValue;
        }

        public object NewValue { get; private set; }

        public string SettingKey { get; private set; }
    }

    public class SettingsLoadedEventArgs : EventArgs
    {
    }
}
