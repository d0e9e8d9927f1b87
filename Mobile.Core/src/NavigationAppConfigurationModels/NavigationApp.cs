/*
 * Copies a navigation app model's name and base URL into fields and binds its URL builder as a
 * delegate on that same model instance.
 */
namespace Mobile.Core.NavigationAppConfigurationModels
{
    using System;

    public class NavigationApp
    {
        public string DisplayName;
        public string Base_iOS_Url;
        public Func<string, string> CreateIOSNavigationUrl { get; set; }

        public NavigationApp(INavigationAppModel navigationApp)
        {
            DisplayName = navigationApp.DisplayName;
            Base_iOS_Url = navigationApp.Base_iOS_Url;
            CreateIOSNavigationUrl = navigationApp.CreateIOSNavigationUrl;
        }
    }
}
