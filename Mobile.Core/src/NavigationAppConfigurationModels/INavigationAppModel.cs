/*
 * Navigation app descriptor: display name, iOS base URL, and an address-to-URL builder.
 */
namespace Mobile.Core.NavigationAppConfigurationModels
{
    public interface INavigationAppModel
    {
        string DisplayName { get; }
        string Base_iOS_Url { get; }
        string CreateIOSNavigationUrl(string address);
    }
}
