/*
 * Implements IPreference by forwarding every call to the static PreferencesUtilities, so all
 * instances read and write the same shared preferences file.
 */
using System;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid
{
    public class SPreferences : IPreference
    {
        public SPreferences()
        {
        }

        public bool GetBoolPreference(string key, bool defValue = false)
        {
            return PreferencesUtilities.GetBoolPreference(key, defValue);
        }

        /// <summary>
        /// Null when the key is missing or holds zero ticks.
        /// </summary>
        public DateTime? GetDateTimePreference(string key)
        {
            return PreferencesUtilities.GetDateTimePreference(key);
        }

        public string GetStringPreference(string key)
        {
            // An empty string, never null, when the key is missing.
            return PreferencesUtilities.GetStringPreference(key);
        }

        public void RemoveObjectFoKey(string key)
        {
            PreferencesUtilities.RemoveObjectFoKey(key);
        }

        public void SaveBoolPreference(string key, bool value)
        {
            PreferencesUtilities.SetPreference(key, value);
        }

        public void SaveDateTimePreference(string key, DateTime value)
        {
            // Only ticks are saved, so the kind of the DateTime is not preserved.
            PreferencesUtilities.SetPreference(key, value);
        }

        public void SaveStringPreference(string key, string value)
        {
            PreferencesUtilities.SetPreference(key, value);
        }

        public void SaveIntPreference(string key, int value)
        {
            PreferencesUtilities.SetPreference(key, value);
        }

        public int GetIntPreference(string key, int defValue)
        {
            return PreferencesUtilities.GetIntPreference(key, defValue);
        }
    }
}
