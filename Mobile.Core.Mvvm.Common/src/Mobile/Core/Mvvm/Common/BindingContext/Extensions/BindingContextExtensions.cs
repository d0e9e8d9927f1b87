/*
 * Resolves a view model from the global TinyIoC container, stores it on its owner, then tells the
 * owner to rebind.
 */
using TinyIoC;

namespace Mobile.Core.Mvvm.Common.BindingContext.Extensions;

public static class BindingContextExtensions
{
    public static void ResolveAndSetBindingContext<TViewModel>(this IBindingContextOwner<TViewModel> owner)
        where TViewModel : class
    {
        owner.ViewModel = TinyIoCContainer.Current.Resolve<TViewModel>();
        owner.BindingContextChanged();
    }
}
