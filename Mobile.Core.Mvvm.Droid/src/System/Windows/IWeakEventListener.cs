/*
 * Contract for an object that receives weak events through an instance reference.
 */
using System;

namespace System.Windows
{
    public interface IWeakEventListener
    {
        WeakReference InstanceReference { get; }

        bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e);
    }
}
