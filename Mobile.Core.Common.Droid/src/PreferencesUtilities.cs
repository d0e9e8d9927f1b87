/*
 * Stores and reads bool, string, int and DateTime values in one private Android SharedPreferences
 * file shared by every method here. Each setter opens the file, edits one key and commits
 * synchronously before returning, so a following read sees the new value.
 */
using System;
using Android.App;
using Android.Content;

namespace Mobile.Core.Common.Droid
{
    public static class PreferencesUtilities
    {
        /// <summary>
        /// Name of the single preferences file used by every method; renaming it orphans existing
        /// saved values.
        /// </summary>
        static string Preferences = "PREFERENCES_FILE";

        public static void SetPreference(string key, bool value)
        {
            var prefsEditor = Application.Context.GetSharedPreferences(Preferences, FileCreationMode.Private).Edit();
            prefsEditor.PutBoolean(key, value);
            prefsEditor.Commit();
        }

        public static bool GetBoolPreference(string key, bool defValue = false)
        {
            var prefs = Application.Context.GetSharedPreferences(Preferences, FileCreationMode.Private);
            // The default is returned when the key is absent.
            return prefs.GetBoolean(key, defValue);
        }

        public static void SetPreference(string key, string value)
        {
            var prefsEditor = Application.Context.GetSharedPreferences(Preferences, FileCreationMode.Private).Edit();
            prefsEditor.PutString(key, value);
            prefsEditor.Commit();
        }

        public static string GetStringPreference(string key)
        {
            var prefs = Application.Context.GetSharedPreferences(Preferences, FileCreationMode.Private);
            // Missing keys come back as an empty string, never null.
            return prefs.GetString(key, string.Empty);
        }

        public static void SetPreference(string key, DateTime value)
        {
            var prefsEditor = Application.Context.GetSharedPreferences(Preferences, FileCreationMode.Private).Edit();
            // Only Ticks is stored, so the DateTimeKind is lost; GetDateTimePreference returns a
            // value with Unspecified kind.
            prefsEditor.PutLong(key, value.Ticks);
            prefsEditor.Commit();
        }

        public static DateTime? GetDateTimePreference(string key)
        {
            // A missing key reads as 0 ticks.
            var ticks = Application.Context.GetSharedPreferences(Preferences, FileCreationMode.Private).GetLong(key, 0);
            // Zero means missing, so a stored DateTime.MinValue, whose ticks are 0, also comes
            // back as null.
            if (ticks != 0)
            {
                return new DateTime(ticks);
            }
            return null;
        }

        public static void RemoveObjectFoKey(string key)
        {
            var prefsEditor = Application.Context.GetSharedPreferences(Preferences, FileCreationMode.Private).Edit();
            // Removing a key that does not exist is not an error.
            prefsEditor.Remove(key);
            prefsEditor.Commit();
        }

      public static void SetPreference(string key, int value)
      {
        var prefsEditor = Application.Context.GetSharedPreferences(Preferences, FileCreationMode.Private).Edit();
        prefsEditor.PutInt(key, value);
        prefsEditor.Commit();
      }

      public static int GetIntPreference(string key, int defValue)
      {
        var prefs = Application.Context.GetSharedPreferences(Preferences, FileCreationMode.Private);
        // The default is returned when the key is absent.
        return prefs.GetInt(key, defValue);
      }
  }
}
