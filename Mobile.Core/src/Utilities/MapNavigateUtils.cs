/*
 * Opens the platform map app through a web URL: Google Maps on Android, Apple Maps elsewhere. The
 * query key is daddr for directions and q for showing a place. Coordinates are used when both are
 * present and non-zero; otherwise the address is URL-encoded. With neither, nothing is launched
 * and false is returned.
 */
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace Mobile.Core.Utilities
{
    public static class MapNavigateUtils
    {
        private enum MapOperation
        {
            NavigateTo,
            OpenInMap
        }

        public static async Task<bool> NavigateTo(double? lat = null, double? lng = null, string address = null)
        {
            return await TriggerMapOperation(MapOperation.NavigateTo, lat, lng, address);
        }

        public static Task<bool> NavigateTo(string addressString) => NavigateTo(null, null, addressString);


        public static async Task<bool> OpenInMap(double? lat = null, double? lng = null, string address = null)
        {
            return await TriggerMapOperation(MapOperation.OpenInMap, lat, lng, address);
        }

        static async Task<bool> TriggerMapOperation(MapOperation mapOperation, double? lat, double? lng, string address = null)
        {
            bool canOpenMap = true;

            var operationQuery = string.Empty;
            if (mapOperation == MapOperation.NavigateTo)
            {
                operationQuery = "daddr";
            }
            else if (mapOperation == MapOperation.OpenInMap)
            {
                operationQuery = "q";
            }

            var mapUrl = "http://maps.apple.com/";
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                mapUrl = "http://maps.google.com/";
            }

            // Zero counts as missing, so a point with a zero latitude or longitude falls back to
            // the address.
            if (lat != null &&
                lat != 0 &&
                lng != null &&
                lng != 0)
            {
                // Invariant culture keeps a dot as the decimal separator, so the comma between the
                // two values stays unambiguous: NavigateTo with 59.91 and 10.75 gives
                // ?daddr=59.91,10.75.
                var latHomeLocation = lat.Value.ToString(CultureInfo.InvariantCulture);
                var lngHomeLocation = lng.Value.ToString(CultureInfo.InvariantCulture);

                await Launcher.OpenAsync(new Uri($"{mapUrl}?{operationQuery}={latHomeLocation},{lngHomeLocation}"));
            }
            else if (!address.IsEmpty())
            {
                // UrlEncode turns spaces into '+', e.g. "Main Street 1" becomes "Main+Street+1".
                var strAddress = WebUtility.UrlEncode(address);

                await Launcher.OpenAsync(new Uri($"{mapUrl}?{operationQuery}={strAddress}"));
            }
            else
            {
                canOpenMap = false;
            }

            return canOpenMap;
        }
    }
}
