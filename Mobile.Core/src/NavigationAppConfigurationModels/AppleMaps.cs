/*
 * Supplies the Apple Maps display name, base URL and an address search URL to callers through
 * INavigationAppModel.
 */
namespace Mobile.Core.NavigationAppConfigurationModels
{
    public class AppleMaps : INavigationAppModel
    {
        #region Values
        private class AppleMapsValues
        {
            public const string DISPLAY_NAME = "Apple Maps";
            public const string IOS_URL = "http://maps.apple.com//";
            public const string IOS_NAVIGATION_URL = "http://maps.apple.com//?q={0}";
        }
        #endregion

        #region Properties
        public string DisplayName => AppleMapsValues.DISPLAY_NAME;
        public string Base_iOS_Url => AppleMapsValues.IOS_URL;
        #endregion

        #region Methods
        public string CreateIOSNavigationUrl(string address) => string.Format(AppleMapsValues.IOS_NAVIGATION_URL, address);
        #endregion
    }
}
