/*
 * Declares one event that carries OnActivityResultEventArgs for activity results.
 */
using System;

namespace Mobile.Core.Common.Droid
{
    public interface IActivityLifeCycleEvents
    {
        event EventHandler<OnActivityResultEventArgs> OnActivityResultEvent;
    }
}
