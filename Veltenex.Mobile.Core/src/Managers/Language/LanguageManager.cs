/*
 * Tracks the app's chosen display language and applies it to the culture of the AppStrings
 * resources. The current language is read lazily from a stored preference. When nothing is stored,
 * it falls back to the device UI language. Setting it saves the preference and then switches the
 * culture. SetLocale() re-applies whatever is stored, or the device-based default.
 */
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers.Language
{
    public class LanguageManager : ILanguageManager
    {
        private readonly IPreference preferences;
        private string? currentLanguage;
        /// <summary>
        /// These display names are also the values stored in the preference and matched by
        /// SetLocale, so a name without a matching case there would leave the culture unchanged.
        /// </summary>
        private readonly List<string> languageList = new List<string>
            { "English", "Spanish" };

        public LanguageManager(IPreference preferences)
        {
            this.preferences = preferences;
        }

        public List<string> GetAvailableLanguages()
        {
            return languageList;
        }
        
        public string CurrentLanguage
        {
            get
            {
                // Only the first read goes to the preference store; later reads return the cached
                // name until the setter replaces it.
                if (currentLanguage == null)
                {
                    currentLanguage = GetStoredLanguage();
                }

                return currentLanguage;
            }
            set
            {
                currentLanguage = value;
                preferences.SaveStringPreference(Constants.CurrentLanguageStoreKey, value);
                SetLocale(currentLanguage);
            } 
        }
        
        public string GetStoredLanguage()
        {
            var storedValue = preferences.GetStringPreference(Constants.CurrentLanguageStoreKey);
            // An empty stored value means no choice was saved, and the device UI language decides
            // without saving anything: a device in Spanish ("es") yields "Spanish", while any
            // other language, such as "fr", yields "English".
            if (storedValue == string.Empty)
            {
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "es")
                {
                    storedValue = "Spanish";
                }
                else
                {
                    storedValue = "English";
                }
            }

            return storedValue;
        }

        public void SetLocale()
        {
            
            var storedValue = GetStoredLanguage();
            SetLocale(storedValue);

        }

        private void SetLocale(string currentLanguage)
        {
            // Any name outside these cases leaves AppStrings.Culture as it was.
            switch (currentLanguage)
            {
                case ("English"):
                    Resources.AppStrings.Culture = new CultureInfo("en-US");
                    break;
                case ("Spanish"):
                    Resources.AppStrings.Culture = new CultureInfo("es-ES");
                    break;
                
            }
        }
    }
}
