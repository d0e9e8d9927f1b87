/*
 * Passes navigation parameters to fragments as JSON in their argument bundle. It also finds
 * fragments from MainActivity by walking pager adapters: first the dashboard fragment on the back
 * stack, then the home fragment, then its first feed fragment. Each lookup returns null once a
 * link is missing or an adapter has another type.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Newtonsoft.Json;
using Veltenex.Mobile.Droid.Adapters.ViewPagers;
using Veltenex.Mobile.Droid.Views.Activities;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;
using Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home.Abstract;
using System;

namespace Veltenex.Mobile.Droid.Extensions;

public static class FragmentExtensions
{
    #region Navigation Params

    public static void AddNavigationParam(this Fragment fragment, object navigationParam)
    {
        // A null parameter leaves the existing arguments untouched.
        if (navigationParam == null)
        {
            return;
        }

        // Otherwise the whole Arguments bundle is replaced, dropping any other keys it held.
        var newBundle = new Bundle();
        newBundle.PutString("BundleParameterKey", JsonConvert.SerializeObject(navigationParam));
        fragment.Arguments = newBundle;
    }

    public static bool TryGetNavigationParam<T>(this Fragment fragment, out T navigationParam)
    {
        navigationParam = default;

        if (TryGetNavigationParam(fragment, typeof(T), out var paramObject))
        {
            // paramObject was deserialized as typeof(T), so this cast matches its type.
            navigationParam = (T)paramObject;
            return true;
        }

        return false;
    }

    public static bool TryGetNavigationParam(this Fragment fragment, Type paramType, out object navigationParam)
    {
        var paramJson = fragment.Arguments?.GetString("BundleParameterKey");

        // No arguments, no key or an empty string all give false; otherwise the JSON is
        // deserialized as paramType, and malformed JSON makes the call throw rather than return
        // false.
        if (string.IsNullOrEmpty(paramJson))
        {
            navigationParam = null;
            return false;
        }

        navigationParam = JsonConvert.DeserializeObject(paramJson, paramType);
        return true;
    }

    #endregion

    #region HomeFragment

    public static HomeFragment GetHomeFragmentInstance(this MainActivity instance)
    {
        if (instance.GetDashboardFragmentFromBackStack()?.ViewPager?.Adapter is DashboardPagerAdapter adapter)
        {
            return adapter.GetHomeFragmentInstance();
        }

        return null;
    }

    #endregion

    #region PurchaseOrdersFragment

    public static PurchaseOrdersFragment GetPurchaseOrdersFragmentInstance(this MainActivity instance)
    {
        if (instance.GetDashboardFragmentFromBackStack()?.ViewPager?.Adapter is DashboardPagerAdapter adapter)
        {
            return adapter.GetPurchaseOrdersFragmentInstance();
        }

        return null;
    }

    #endregion

    #region HomeFeedBaseFragments

    public static IHomeFeedBaseFragment GetFirstHomeFragmentInstance(this MainActivity instance)
    {
        // Relies on GetHomeFragmentInstance, so it returns null whenever that lookup does.
        if (instance.GetHomeFragmentInstance()?.ViewPager?.Adapter is HomePagerAdapter adapter)
        {
            return adapter.GetFirstHomeFragmentInstance();
        }

        return null;
    }

    #endregion
}
