/*
 * Declares handler signatures for settings events, where the saving handler takes plain
 * CancelEventArgs with only a Cancel flag.
 */
using System.ComponentModel;

namespace Cyrodor.FileSystem
{
    public delegate void SettingChangingEventHandler(object sender, SettingChangingEventArgs args);

    public delegate void SettingsLoadedEventHandler(object sender, SettingsLoadedEventArgs args);

    public delegate void SettingsSavingEventHandler(object sender, CancelEventArgs e);
}
