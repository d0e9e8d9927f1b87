/*
 * Two event wrappers that a view model raises for the view to handle: one carries no data and the
 * other passes a value of type T.
 */
using System;
namespace Veltenex.Mobile.Core.ViewModels.ViewInteractions
{
	/// <summary>
	/// View interaction helps the ViewModel to communicate with the view
	/// </summary>
	public class ViewInteraction : IViewInteraction
    {
        public void Raise() {
            // The null-conditional call makes Raise do nothing when no view has subscribed.
            Requested?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler? Requested;
	}

	/// <summary>
	/// View interaction helps the ViewModel to communicate with the view
	/// </summary>
	public class ViewInteraction<T> : IViewInteraction<T>
	{
		public void Raise(T request) {
			Requested?.Invoke(this, request);
		}
		public event EventHandler<T>? Requested;
	}
}
