/*
 * Raises an event through a possibly null handler; a null handler, meaning no subscribers, is
 * simply skipped.
 */
using System;

namespace System;

public static class EventExtensions
{
    public static void Raise(this EventHandler handler, object sender, EventArgs e)
    {
        handler?.Invoke(sender, e);
    }

    public static void Raise<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs e)
        where TEventArgs : EventArgs
    {
        handler?.Invoke(sender, e);
    }
}
