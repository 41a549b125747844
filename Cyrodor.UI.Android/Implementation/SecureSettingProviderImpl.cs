/*
 * Reads a value from Android's secure system settings by key, using the application-wide context.
 */
using Android.App;
using Android.Provider;
using Cyrodor.UI.Core.Utils;

namespace Cyrodor.UI.Android.Implementation {
    internal class SecureSettingProviderImpl : ISecureSettingProvider {
        public string GetString(string key) {
            return Settings.Secure.GetString(Application.Context.ContentResolver, key);
        }
    }
}
