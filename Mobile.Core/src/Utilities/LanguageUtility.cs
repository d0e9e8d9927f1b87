/*
 * Resolves the app's culture: the device culture, unless a stored custom culture name builds into
 * a CultureInfo, in which case that one wins. A name is stored only after it builds, and a stored
 * name that no longer builds is cleared. The constructor fills the injected properties from the
 * TinyIoC container, so both must be registered before any method runs.
 */
using System.Globalization;
using TinyIoC;

namespace Mobile.Core.Utilities
{
    public class LanguageUtility
    {
        private const string CUSTOM_APP_CULTURE = "CUSTOM_APP_CULTURE";
        [Inject]
        public IPreference Preference { get; set; }

        [Inject]
        public ICultureInfoUtility CultureInfoUtility { get; set; }

        public LanguageUtility()
        {
            TinyIoCContainer.Current.BuildUp(this);
        }

        public CultureInfo GetAppCultureInfo()
        {
            var cultureInfo = CultureInfoUtility.GetDeviceCultureInfo();
            var customCulture = Preference.GetStringPreference(CUSTOM_APP_CULTURE);

            if (!customCulture.IsEmpty())
            {
                var customAppCultureInfo = CultureInfoUtility.BuildCultureInfo(customCulture);

                if (customAppCultureInfo == null)
                {
                    // Clearing it makes later calls go straight to the device culture.
                    Preference.SaveStringPreference(CUSTOM_APP_CULTURE, string.Empty);
                }
                else
                {
                    cultureInfo = customAppCultureInfo;
                }
            }

            return cultureInfo;
        }

        public bool SetAppLanguage(string format)
        {
            bool result = true;
            if (CultureInfoUtility.BuildCultureInfo(format) != null)
            {
                Preference.SaveStringPreference(CUSTOM_APP_CULTURE, format);
            }
            else
            {
                result = false;
            }

            return result;
        }
    }
}
