/*
 * Shows a toast message; the length defaults to Long and the theme to Light.
 */
namespace Mobile.Core.Utilities
{
	public interface IToast
	{
		void ShowToast(string message, CoreToastLength duration = CoreToastLength.Long, CoreToastTheme toastTheme = CoreToastTheme.Light);
	}
}
