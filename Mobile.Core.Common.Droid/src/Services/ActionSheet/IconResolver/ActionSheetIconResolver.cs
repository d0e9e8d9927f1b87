/*
 * Maps an icon name to a drawable id in the app package by looking it up by name. It returns -1
 * instead of the 0 that GetIdentifier gives for an unknown name.
 */
using Android.Content;
using Android.Runtime;
using Microsoft.Maui.ApplicationModel;

#pragma warning disable
namespace Mobile.Core.Common.Droid.Services.ActionSheet.IconResolver
{
	public class ActionSheetIconResolver : IActionSheetIconResolver
	{
		public int ConvertToImageId(string imageName)
		{
			var context = Platform.AppContext;
			
			var resourceId = context.Resources.GetIdentifier(imageName, "Drawable".ToLower(), context.PackageName);
			
			if (resourceId != 0)
			{
				return resourceId;
			}

			return -1;
		}
	}
}
