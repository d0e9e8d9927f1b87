using System.Globalization;
using Android.Graphics;

namespace Mobile.Core.Common.Droid
{
    /// <summary>
    /// Builds Google Static Maps request URLs from a center point, map type, zoom, size, scale and
    /// image format.
    /// </summary>
    public static class MapStaticUtility
    {
        public const string GMapsUrl = "https://maps.googleapis.com/maps/api/staticmap";

        /*
        center (required if markers not present): Defines the center of the map, equidistant from all edges of the map. This parameter takes a location as either a comma-separated {latitude,longitude} pair (e.g. "40.714728,-73.998672") or a string address (e.g. "city hall, new york, ny").

        zoom (required if markers not present): Defines the zoom level of the map, which determines the magnification level of the map. This parameter takes a numerical value corresponding to the zoom level of the region desired.

        size (required): Defines the rectangular dimensions of the map image. This parameter takes a string of the form {horizontal_value}x{vertical_value} 
                    (e.g.500x400). Note: If you are displaying your Map in Google Maps Premium Plan, you may 
                    request up to 2048 x 2048 pixels with the size parameter, and 4096 x 4096 with the 
                    size parameter and scale=2.

        scale (optional): Affects the number of pixels that are returned. scale=2 returns twice as many pixels as 
                    scale=1 while retaining the same coverage area and level of detail (i.e. the contents of the 
                    map don't change). This is useful when developing for high-resolution displays, or when 
                    generating a map for printing.
                    Accepted values are 2 and 4 on Maps Premium domains, where 4 returns 4 times as many pixels.
                    Accepted values are 1 and 2 on other domains.
                    The default value is 1.

        Map Types
        https://developers.google.com/maps/documentation/maps-static/dev-guide#MapTypes

        roadmap (default): Specifies a standard roadmap image, as is normally shown on the Google Maps website.
        satellite: Specifies a satellite image.
        terrain: Specifies a physical relief map image, showing terrain and vegetation.
        hybrid: Specifies a hybrid of the satellite and roadmap image, showing a transparent layer of major streets and place names on the satellite image.

        format (optional): Defines the format of the resulting image. By default, the Static Maps API creates PNG images. There are several possible formats including GIF, JPEG and PNG types. Which format you use depends on how you intend to present the image. JPEG typically provides greater compression, while GIF and PNG provide greater detail. For more information, see Image Formats below.

        mobile (optional): Indicates whether the map is to be displayed on a mobile device. If the parameter is present with a value of true, the device will give preference to mobile versions of the map tiles if they exist. If the parameter is given with a value of false or if the parameter is omitted, the web-based version of the map tiles will be used instead. In both cases "mobile" or "non-mobile" tiles will be given preference to "base" version of the tiles if such are available.
        If your map appears on a page running over https, you must set the mobile parameter to true, which will return https map tile URLs. If the mobile parameter is false then the map will always return http:// tile URLs.

        language (optional): Defines the language to use for display of labels on map tiles. Note that this parameter is only supported for some country tiles; if the specific language requested is not supported for the tile set, then the default language for that tileset will be used.

        region (optional): Defines the appropriate borders to display, based on geo-political sensitivities. Accepts a region code specified as a two-character ccTLD ('top-level domain') value.

        markers (optional): Define one or more markers to attach to the image at specified locations. This parameter takes a single marker definition with parameters separated by the pipe character (|).
         */


        public static Bitmap GetStaticMap(double lat, double lng, GMapsType gMapsType, int zoom, int sizeX, int sizeY, int scale, GMapsFormat imageFormat, string gMapskey)
        {
            // The API key travels in the query string. Returns null when the helper returns no
            // result.
            return CacheBitmapUtility.GetBitmapWebClient($"{GMapsUrl}?center={lat.ToString(CultureInfo.InvariantCulture)},{lng.ToString(CultureInfo.InvariantCulture)}&zoom={zoom}&size={sizeX}x{sizeY}&scale={scale}&maptype={gMapsType.GetStringValue()}&format={imageFormat.GetStringValue()}&key={gMapskey}", sizeX, sizeY)?.Bitmap;
        }

        /// <summary>
        /// Uses the same URL as GetStaticMap; the full string, API key included, is what the cache
        /// helper receives.
        /// </summary>
        public static RecyclingBitmap GetStaticMapCached(double lat, double lng, GMapsType gMapsType, int zoom, int sizeX, int sizeY, int scale, GMapsFormat imageFormat, string gMapskey)
        {
            return CacheBitmapUtility.GetBitmapFromCacheOrPathOrUrl($"{GMapsUrl}?center={lat.ToString(CultureInfo.InvariantCulture)},{lng.ToString(CultureInfo.InvariantCulture)}&zoom={zoom}&size={sizeX}x{sizeY}&scale={scale}&maptype={gMapsType.GetStringValue()}&format={imageFormat.GetStringValue()}&key={gMapskey}", sizeX, sizeY);
        }

        /// <summary>
        /// The EnumString values are sent as the maptype parameter, so renaming members is harmless
        /// but changing the strings changes the request.
        /// </summary>
        public enum GMapsType
        {
            [EnumString("satellite")]
            Satellite,
            [EnumString("roadmap")]
            RoadMap,
            [EnumString("hybrid")]
            Hybrid,
            [EnumString("terrain")]
            Terrain
        }

        /// <summary>
        /// The EnumString values are sent as the format parameter; png32 asks the service for
        /// 32-bit PNG output.
        /// </summary>
        public enum GMapsFormat
        {
            [EnumString("png")]
            Png,
            [EnumString("png32")]
            Png32,
            [EnumString("gif")]
            Gif,
            [EnumString("jpg")]
            Jpg
        }
    }
}
