using System;
using System.Globalization;

using Cyrodor.UI.Core.Utils;

using Android.Content;

namespace Cyrodor.UI.Android.API.Utils
{
    /// <summary>
    /// Android user preferences.
    /// </summary>
    public class AndroidUserPreferences : IUserPreference
    {
        /// <summary>
        /// An editor exists only between BeginChanges and ApplyChanges. Set* and RemoveValue need
        /// that open edit. Reads go to prefs and do not see uncommitted writes.
        /// </summary>
        private ISharedPreferencesEditor editor;
        private ISharedPreferences prefs;

        private ISharedPreferencesEditor Editor
        {
            get { return editor; }
            set { editor = value; }
        }

        private ISharedPreferences Prefs
        {
            get { return prefs; }
            set { prefs = value; }
        }

        /// <summary>
        /// Applies the changes.
        /// </summary>
        public bool ApplyChanges()
        {
            // Commit writes synchronously and reports success. The editor is then dropped, so each
            // batch needs a new BeginChanges.
            var success = Editor.Commit();
            Editor = null;

            return success;
        }

        /// <summary>
        /// Begins the changes.
        /// </summary>
        public void BeginChanges()
        {
            // SetUserPreferences must have been called first, otherwise Prefs is null.
            Editor = Prefs.Edit();
        }

        /// <summary>
        /// Gets the bool.
        /// </summary>
        /// <returns>The bool.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public bool GetBool(string key, bool defaultValue)
        {
            bool value;

            // A key stored with another type throws ClassCastException. It is logged and the
            // default returned, rather than failing the caller. The other getters follow the same
            // rule.
            try
            {
                value = prefs.GetBoolean(key, defaultValue);
            }
            catch (Java.Lang.ClassCastException ex)
            {
                value = defaultValue;
                Stingray.Logging.API.Logs.Critical("An exception has been thrown when calling GetBoolean : " + ex, "AndroidUserPreferences.GetBool");
            }

            return value;
        }



        /// <summary>
        /// Gets the date.
        /// </summary>
        /// <returns>The date.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public DateTime GetDate(string key, DateTime defaultValue)
        {
            string dateString;

            try
            {
                // Dates are stored as strings in SetDate's format. A missing or empty value yields
                // defaultValue.
                dateString = prefs.GetString(key, null);
            }
            catch (Java.Lang.ClassCastException ex)
            {
                dateString = null;
                Stingray.Logging.API.Logs.Critical("An exception has been thrown when calling GetString : " + ex, "AndroidUserPreferences.GetDate");
            }

            if (string.IsNullOrEmpty(dateString))
            {
                return defaultValue;
            }

            // The pattern and culture must match SetDate. A string in any other shape throws
            // FormatException. No zone is stored, so the result's Kind is Unspecified.
            return DateTime.ParseExact(dateString, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the int.
        /// </summary>
        /// <returns>The int.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public int GetInt(string key, int defaultValue)
        {
            int value;

            try
            {
                value = prefs.GetInt(key, defaultValue);
            }
            catch (Java.Lang.ClassCastException ex)
            {
                value = defaultValue;
                Stingray.Logging.API.Logs.Critical("An exception has been thrown when calling GetInt : " + ex, "AndroidUserPreferences.GetInt");
            }

            return value;
        }

        /// <summary>
        /// Gets the string.
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">Default value.</param>
        public string GetString(string key, string defaultValue)
        {
            string value;

            try
            {
                value = prefs.GetString(key, defaultValue);
            }
            catch (Java.Lang.ClassCastException ex)
            {
                value = defaultValue;
                Stingray.Logging.API.Logs.Critical("An exception has been thrown when calling GetString : " + ex, "AndroidUserPreferences.GetString");
            }

            return value;
        }

        /// <summary>
        /// Removes the value.
        /// </summary>
        /// <param name="key">Key.</param>
        public void RemoveValue(string key)
        {
            Editor.Remove(key);
        }

        /// <summary>
        /// Sets the bool.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetBool(string key, bool value)
        {
            Editor.PutBoolean(key, value);
        }

        /// <summary>
        /// Sets the date.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetDate(string key, DateTime value)
        {
            // Precision is whole seconds: milliseconds and DateTimeKind are lost on the round
            // trip.
            Editor.PutString(key, value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the int.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetInt(string key, int value)
        {
            Editor.PutInt(key, value);
        }

        /// <summary>
        /// Sets the string.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void SetString(string key, string value)
        {
            Editor.PutString(key, value);
        }

        /// <summary>
        /// Sets the user preferences.
        /// </summary>
        /// <param name="preferencesObject">Preferences object.</param>
        public void SetUserPreferences(ISharedPreferences preferencesObject)
        {
            // Every read and BeginChanges depend on this object being supplied.
            Prefs = preferencesObject;
        }
    }
}
