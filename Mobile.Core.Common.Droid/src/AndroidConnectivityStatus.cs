/*
 * Reports whether the device has a usable network by querying the system connectivity service on
 * each call. On API 23 and later it checks the transports of the active network's capabilities. On
 * older releases it falls back to the ActiveNetworkInfo connected flag.
 */
using Android.Net;
using Android.OS;
using Android.Runtime;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid;

public class AndroidConnectivityStatus : IConnectivityStatus
{
    public bool IsConnected()
    {
        ConnectivityManager connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService("connectivity");
        var isConnected = false;
        // API 23 is the first level with ActiveNetwork and GetNetworkCapabilities, so older
        // devices take the else branch.
        if ((int) Build.VERSION.SdkInt >= 23)
        {
            NetworkCapabilities activeNetwork = connectivityManager.GetNetworkCapabilities(connectivityManager.ActiveNetwork);

            // The result is true only when the active network carries a cellular, Wi-Fi or
            // Ethernet transport; any other transport, or no active network, leaves it false.
            if (activeNetwork != null)
            {
                if (activeNetwork.HasTransport(TransportType.Cellular))
                {
                    isConnected = true;
                }
                else if (activeNetwork.HasTransport(TransportType.Wifi))
                {
                    isConnected = true;
                }
                else if (activeNetwork.HasTransport(TransportType.Ethernet))
                {
                    isConnected = true;
                }
            }
        }
        else
        {
            var netInfo = connectivityManager.ActiveNetworkInfo;
            isConnected = netInfo != null && netInfo.IsConnected;
        }

        return isConnected;
    }
}
