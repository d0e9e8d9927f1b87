/*
 * Lets view models raise view requests, with or without a typed payload.
 */
using System;

namespace Veltenex.Mobile.Core.ViewModels.ViewInteractions
{
    public interface IViewInteraction<T>
    {
        event EventHandler<T> Requested;
    }

    public interface IViewInteraction
    {
        event EventHandler Requested;
    }
}
