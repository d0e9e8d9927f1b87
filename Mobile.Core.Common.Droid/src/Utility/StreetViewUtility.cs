/*
 * Opens Street View at a coordinate. It first tries a Street View URI through
 * IntentActionsUtility.OpenMaps; when that returns false, it starts a view intent for the
 * equivalent web URL.
 */
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;
using Mobile.Core.Common.Droid.Utility.Actions;

namespace Mobile.Core.Common.Droid.Utility;

public static class StreetViewUtility
{
    public static void OpenStreetView(Context context, double lat, double lng)
    {
        // Invariant culture keeps '.' as the decimal mark, so the comma separating the coordinates
        // stays unambiguous.
        var latString = lat.ToString(System.Globalization.CultureInfo.InvariantCulture);
        var longString = lng.ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (!IntentActionsUtility.OpenMaps(Uri.Parse($"google.streetview:cbll={latString},{longString}"), context))
        {
            var googleMapUrl = $"https://maps.google.com/maps?layer=c&cbll={latString},{longString}";
            var intent = new Intent(Intent.ActionView, Uri.Parse(googleMapUrl));
            context.StartActivity(intent);
        }
    }
}
