/*
 * Lists the navigation apps, the installed mapping apps and the preferred app. It also saves a new
 * preferred app or sets the OS navigation app as the default.
 */
using System.Collections.Generic;
using System.Web;
using Microsoft.Maui.Storage;
using Mobile.Core.NavigationAppConfigurationModels;

namespace Mobile.Core.Utilities;

public interface INavigationAppsUtility
{
    IEnumerable<NavigationApp> NavigationApps { get; }

    bool UserHasOtherMappingApps();

    IEnumerable<NavigationApp> GetInstalledMappingApps();

    NavigationApp GetPreferredNavigationApp();

    void SetOSNavigationAppAsDefault();

    void SavePreferredNavigationApp(NavigationApp navigationApp);
}
