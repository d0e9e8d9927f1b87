/*
 * Runs an action on the Android main thread. It runs directly when the caller's looper is the main
 * looper, and otherwise it is posted to a main-looper Handler to run later. The extension form
 * ignores its sender.
 */
using System;
using Android.OS;
using Java.Lang;

namespace Mobile.Core.Common.Droid.Utility.Extensions
{
    public static class ThreadingExtensions
    {
        public static void EnsureInvokeOnUIThread(this Java.Lang.Object sender, Action action)
        {
            if (Looper.MainLooper == Looper.MyLooper())
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }

        public static void EnsureInvokeOnUIThread(Action action)
        {
            if (Looper.MainLooper == Looper.MyLooper())
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }
    }
}
