/*
 * Resolves color and dimension resources through the application context, with the resource id as
 * the extension receiver.
 */
using Android.App;
using Android.Graphics;
using AndroidX.Core.Content.Resources;

namespace Veltenex.Mobile.Droid.Extensions;

public static class ResourceExtensions
{
    public static Color GetColor(this int colorId)
    {
        return new Color(ResourcesCompat.GetColor(Application.Context.Resources, colorId, null));
    }

    /// <summary>
    /// The cast truncates the pixel value, e.g. 12.75 becomes 12.
    /// </summary>
    public static int GetIntDimen(this int dimenId) => (int)GetDimen(dimenId);

    public static float GetFloatDimen(this int dimenId) => GetDimen(dimenId);

    private static float GetDimen(int dimenId) => Application.Context.Resources.GetDimension(dimenId);
}
