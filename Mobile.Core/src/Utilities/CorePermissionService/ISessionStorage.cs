/*
 * Holds a per-session flag for skipping the geolocation permission warning, plus Reset.
 */
namespace Mobile.Core.Utilities.CorePermissionService
{
	public interface ISessionStorage
	{
		bool SkipGeolocationPermissionWarning { get; set; }
		void Reset();
	}
}
