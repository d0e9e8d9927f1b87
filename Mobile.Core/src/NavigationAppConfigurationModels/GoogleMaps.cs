/*
 * Supplies the Google Maps display name, app URL scheme and an address search URL to callers
 * through INavigationAppModel.
 */
namespace Mobile.Core.NavigationAppConfigurationModels
{
    public class GoogleMaps : INavigationAppModel
    {
        #region Values
        private class GoogleMapsValues
        {
            public const string DISPLAY_NAME = "Google Maps";
            public const string IOS_URL = "comgooglemaps://";
            public const string IOS_NAVIGATION_URL = "comgooglemaps://?q={0}";
        }
        #endregion

        #region Fields
        /// <summary>
        /// CreateIOSNavigationUrl formats this field, not GoogleMapsValues.IOS_NAVIGATION_URL; both
        /// hold the same text, so editing one leaves the other unchanged.
        /// </summary>
        private string NavigationUrl = "comgooglemaps://?q={0}";
        #endregion

        #region Properties
        public string DisplayName => GoogleMapsValues.DISPLAY_NAME;
        public string Base_iOS_Url => GoogleMapsValues.IOS_URL;
        #endregion

        #region Methods
        public string CreateIOSNavigationUrl(string address) => string.Format(NavigationUrl, address);
        #endregion
    }
}
