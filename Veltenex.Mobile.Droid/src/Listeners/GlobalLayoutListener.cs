/*
 * Runs a C# action on every global layout pass of the view tree it is registered with, until it is
 * removed.
 */
using System;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Veltenex.Mobile.Droid.Listeners;

public class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
{
    private readonly Action _action;

    public GlobalLayoutListener(Action action)
    {
        _action = action;
    }

    public void OnGlobalLayout()
    {
        _action();
    }
}
