/*
 * Vibrates the device once for a given duration, 300 ms by default, and does nothing when the
 * device has no vibrator.
 */
using System;
using Android.Content;
using Android.OS;
using AndroidX.Lifecycle;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid.Utility;

public abstract class VibrationUtil
{
    private const int DEFAULT_VIBRATION_LENGTH_IN_MS = 300;

    public static void Vibrate(Context context, int timeInMs = DEFAULT_VIBRATION_LENGTH_IN_MS)
    {
        var vibrator = (Vibrator)context.GetSystemService(Context.VibratorService)!;

        if (!vibrator.HasVibrator)
        {
            return;
        }

        // API 26 and later use a one-shot VibrationEffect, where -1 is the default amplitude;
        // older versions use the duration-only overload.
        if (OperatingSystem.IsAndroidVersionAtLeast(26))
        {
            vibrator.Vibrate(VibrationEffect.CreateOneShot(timeInMs, -1));
        }
        else
        {
            vibrator.Vibrate(timeInMs);
        }
    }
}
