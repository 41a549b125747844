/*
 * Key-value preference store for bools, ints, strings and dates, where each getter takes a
 * fallback default. Changes are bracketed by BeginChanges and ApplyChanges, which returns a
 * success flag.
 */
using System;

namespace Cyrodor.UI.Core.Utils
{
	public interface IUserPreference
	{
		#region Methods

		bool ApplyChanges();

		void BeginChanges();

		bool GetBool(string key, bool defaultValue);

		DateTime GetDate(string key, DateTime defaultValue);

		int GetInt(string key, int defaultValue);

		string GetString(string key, string defaultValue);

		void RemoveValue(string key);

		void SetBool(string key, bool value);

		void SetDate(string key, DateTime value);

		void SetInt(string key, int value);

		void SetString(string key, string value);

		#endregion
	}
}
