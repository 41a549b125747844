/*
 * Internal lookup returning a string setting for a given key.
 */
namespace Cyrodor.UI.Android.Implementation
{
    internal interface ISecureSettingProvider
    {
        string GetString(string key);
    }
}
