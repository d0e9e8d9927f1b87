/*
 * Supplies the app's server endpoints and third-party keys. The two base URLs may come from
 * environment variables and otherwise use built-in defaults, while the keys and the two FTNI
 * endpoints are fixed strings.
 */
using Mobile.Core.Utilities;
namespace Veltenex.Mobile.Core
{
	/// <summary>
	/// Mobile app's configuration class. Used as source of truth for the physical (Debug, Staging, Release) settings
	/// of where the mobile app is supposed to point, as well as third-party API keys needed.
	/// </summary>
	public class Configuration : IConfiguration
	{
		/// <summary>
		/// Mobile app's configuration class. Used as source of truth for the physical (Debug, Staging, Release) settings
		/// of where the mobile app is supposed to point, as well as third-party API keys needed.
		/// </summary>
		public Configuration(IPreference preference)
		{		
		}

		IPreference Preference { get; set; }

		/// <summary>
		/// Gets the server base URL key.
		/// </summary>
		public string BaseUrl
		{
			get
			{
				// The environment variable is read on every get, so the next caller sees a change
				// to VELTENEX_BASE_URL; when the variable is unset, the built-in default is
				// returned.
				return Environment.GetEnvironmentVariable("VELTENEX_BASE_URL") ?? "https://services.service-cloud.example/";
			}
			set
			{

			}
		}

		public string RayGunKeyAndroid
		{
			get
			{
				return "YOUR_RAYGUN_ANDROID_API_KEY";
			}
		}
		public string RayGunKeyiOS
		{
			get
			{
				return "YOUR_RAYGUN_IOS_API_KEY";
			}
		}
		public string PSPDFKITKeyiOS
		{
			get
			{
				return "YOUR_PSPDFKIT_IOS_LICENSE_KEY";
			}
		}
		public string PSPDFKITKeyAndroid
		{
			get
			{
				return "YOUR_PSPDFKIT_ANDROID_LICENSE_KEY";
			}
		}
		public string MapsApiKey => "YOUR_GOOGLE_MAPS_API_KEY";
		public string StreetViewApiKey => "YOUR_GOOGLE_STREET_VIEW_API_KEY";
		public string GoogleMapApiKeyAndroid => "YOUR_GOOGLE_MAPS_ANDROID_API_KEY";
		public string GoogleMapApiKeyiOS => "YOUR_GOOGLE_MAPS_IOS_API_KEY";
		public string FTNITestUrl
		{
			get
			{
				return "https://test.ftnirdc.com/WebApi2";
			}
		}
		public string FTNIProdUrl
		{
			get
			{
				return "https://mobile2.ftnirdc.com";
			}
		}
		/// <summary>
		/// Unlike BaseUrl, this reads VELTENEX_FTNI_URL only once, when the instance is built, and
		/// otherwise falls back to the same value as FTNIProdUrl. Since Bootstrap registers one
		/// shared instance, later changes arrive only through the setter.
		/// </summary>
		public string FTNIBaseUrl { get; set; } = Environment.GetEnvironmentVariable("VELTENEX_FTNI_URL") ?? "https://mobile2.ftnirdc.com";

	}
}
