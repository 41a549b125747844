/*
 * Produces a device identifier on first request and caches it per instance. It first derives a
 * name-based UUID from the secure android_id setting plus device model and manufacturer. If that
 * setting is empty or equals a rejected value, or hashing fails, it falls back to a random GUID
 * kept in user preferences, so later runs return the same value.
 */
using System.Text;
using System;

using Java.Util;

using Android.OS;

using Cyrodor.UI.Core.Utils;

using Stingray.Utils.API;
using Cyrodor.UI.Android.Implementation;

namespace Cyrodor.UI.Android.API.Utils
{
    /// <summary>
    /// Device identifier implementation
    /// </summary>
    public class DeviceId : IDeviceId
    {
		internal const string KEY_GEN_DEVICE_ID = "gen_device_id";

        private const string BROKEN_ANDROID_ID = "9774d56d682e549c";

        #region ImplementationFactory
        /// <summary>
        /// Registers the provider factory before any instance exists, so the field initializer
        /// below can resolve it.
        /// </summary>
        static DeviceId()
        {
            ObjectFactory.AddItem<ISecureSettingProvider>(() => new SecureSettingProviderImpl());
        }

        private readonly ISecureSettingProvider settingProvider = ObjectFactory.CreateAbstract<ISecureSettingProvider>();

        #endregion

        private string deviceId;

		/// <summary>
		/// Gets or sets the user preference.
		/// </summary>
		/// <value>The user preference.</value>
		public IUserPreference UserPreference {
			get;
			set;
		}

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <returns>The identifier.</returns>
		public string GetId()
		{
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = GenerateDeviceId();
            }

            return deviceId;
		}

        private string GenerateDeviceId()
        {
            var uuid = GenerateDeviceIdFromAndroidId();

            if(string.IsNullOrEmpty(uuid))
            {
                uuid = GenerateDeviceIdFromRandom();
            }

            return uuid;
        }

        private string GenerateDeviceIdFromAndroidId()
        {
            var androidId = settingProvider.GetString("android_id");

            if(string.IsNullOrEmpty(androidId) || BROKEN_ANDROID_ID == androidId)
            {
                return null;
            }

            string manufacturer = Build.Manufacturer;

            string model = Build.Model;

            string encodedStr = androidId;

            // Model and manufacturer are appended only when present, so a given device always
            // hashes the same string.
            if (model != null)
            {
                encodedStr += model;
            }

            if (manufacturer != null)
            {
                encodedStr += manufacturer;
            }

            try
            {
                // NameUUIDFromBytes is deterministic, so the same android_id, model and
                // manufacturer always give the same ID.
                return UUID.NameUUIDFromBytes(Encoding.UTF8.GetBytes(encodedStr)).ToString();
            }
            catch
            {
                // An empty result sends GenerateDeviceId to the random fallback.
                return "";
            }
        }

        private string GenerateDeviceIdFromRandom()
        {
            // UserPreference must be set before this path runs; a stored ID is returned unchanged.
            var uniqueId = UserPreference.GetString(KEY_GEN_DEVICE_ID, "");

            if(!string.IsNullOrEmpty(uniqueId))
            {
                return uniqueId;
            }

            var newUniqueId = System.Guid.NewGuid().ToString();

            // BeginChanges must come before SetString, and ApplyChanges commits the write.
            UserPreference.BeginChanges();

            UserPreference.SetString(KEY_GEN_DEVICE_ID, newUniqueId);

            UserPreference.ApplyChanges();

            return newUniqueId;
        }
    }
}
