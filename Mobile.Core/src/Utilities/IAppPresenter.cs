/*
 * Contract for handing off to another application by Uri, with an optional error callback.
 */
using System;

namespace Mobile.Core.Utilities
{
    public interface IAppPresenter
    {
        void TransferToApplication(Uri applicationPath, Action errorHandler = null);
    }
}
