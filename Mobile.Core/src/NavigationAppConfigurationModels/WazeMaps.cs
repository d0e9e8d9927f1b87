/*
 * Supplies the Waze display name, app URL scheme and an address search URL to callers through
 * INavigationAppModel.
 */
namespace Mobile.Core.NavigationAppConfigurationModels
{
    public class WazeMaps : INavigationAppModel
    {
        #region Values
        private class WazeMapsValues
        {
            public const string DISPLAY_NAME = "Waze Maps";
            public const string IOS_URL = "waze://";
            public const string IOS_NAVIGATION_URL = "waze://?q={0}";
        }
        #endregion

        #region Fields
        private const string NavigationUrl = "waze://?q={0}";
        #endregion

        #region Properties
        public string DisplayName => WazeMapsValues.DISPLAY_NAME;
        public string Base_iOS_Url => WazeMapsValues.IOS_URL;
        #endregion

        #region Methods
        public string CreateIOSNavigationUrl(string address) => string.Format(NavigationUrl, address);
        #endregion
    }
}
