/*
 * Turns Android color resources or hex strings into Color values. The hex path adds a missing
 * leading # and falls back to black on any parse failure.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;

namespace Mobile.Core.Common.Droid.Utility;

public static class ColorUtil
{
    public static Color ColorFromResId(Context context, int resourceId)
    {
        var color = ContextCompat.GetColor(context, resourceId);
        return new Color(color);

    }

    public static Color ColorFromHex(this string hex)
    {
        // Example: "3366CC" becomes "#3366CC" before parsing.
        if (!hex.StartsWith("#"))
        {
            hex = "#" + hex;
        }

        try
        {
            return Color.ParseColor(hex);
        }
        catch (Exception)
        {
            // Handle invalid hex color strings gracefully
            return Color.Black;
        }
    }
}
