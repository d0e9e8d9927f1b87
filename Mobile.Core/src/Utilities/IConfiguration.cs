/*
 * Settings contract: service base URLs plus map, PDF and other service keys for each platform.
 */
namespace Mobile.Core.Utilities
{
    public interface IConfiguration
    {
        /// <summary>
        /// BaseUrl and FTNIBaseUrl are the only settable members; all the others are read-only.
        /// </summary>
        string BaseUrl { get; set; }
        string MapsApiKey { get; }
        string StreetViewApiKey { get; }
        string RayGunKeyAndroid { get; }
        string RayGunKeyiOS { get; }
        string GoogleMapApiKeyAndroid { get; }
        string GoogleMapApiKeyiOS { get; }
        string PSPDFKITKeyiOS { get; }
        string PSPDFKITKeyAndroid { get; }
        string FTNIBaseUrl { get; set; }
        string FTNITestUrl { get; }
        string FTNIProdUrl { get; }
    }
}
