/*
 * Converts hue in degrees and saturation and luminance in the 0–1 range to an opaque Android
 * Color. Zero saturation gives a gray level; otherwise each channel comes from RGBChannelFromHue.
 */
using System;
using Android.Graphics;

namespace Mobile.Core.Common.Droid.Utility;

// Inspired from https://www.wikihow.com/Convert-from-Hex-to-HSL-Color-Value
public class HslColorUtility
{
    public static Color ColorFromHSL(double Hue, double Saturation, double Luminance)
    {
        double temp1, temp2, H;

        //HSL values = 0 ÷ 1
        if (Saturation == 0)
        {
            var lum = (int)(Luminance * 255);
            return Color.Argb(255, lum, lum, lum); //RGB results = 0 ÷ 255
        }

        H = Hue / 360;

        temp2 = Luminance < 0.5 ? Luminance * (1 + Saturation) : Luminance + Saturation - Luminance * Saturation;
        temp1 = Luminance * 2 - temp2;

        // For Hue 0, Saturation 1, Luminance 0.5: temp2 = 1 and temp1 = 0. Red at h = 1/3 returns
        // m2 = 1, green at 0 returns 0, and blue at h = 2/3 (after wrapping) returns m1 = 0, which
        // gives (255, 0, 0).
        return Color.Argb(255, (int)(255 * RGBChannelFromHue(temp1, temp2, H + 1.0 / 3)),
            (int)(255 * RGBChannelFromHue(temp1, temp2, H)), (int)(255 * RGBChannelFromHue(temp1, temp2, H - 1.0 / 3)));
    }

    private static double RGBChannelFromHue(double m1, double m2, double h)
    {
        // Wraps h into [0, 1) so that hue offsets of ±1/3 land in range.
        h = (h + 1) % 1;
        if (h < 0)
        {
            h += 1;
        }

        if (h * 6 < 1)
        {
            return m1 + (m2 - m1) * 6 * h;
        }

        if (h * 2 < 1)
        {
            return m2;
        }

        if (h * 3 < 2)
        {
            return m1 + (m2 - m1) * 6 * (2.0 / 3 - h);
        }

        return m1;
    }
}
