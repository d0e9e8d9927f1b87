/*
 * Contract for views that hold a binding context and rebind when BindingContextChanged is called.
 */
namespace Mobile.Core.Mvvm.Common.BindingContext;

public interface IBindingContextOwner
{
    IBindingContext BindingContext { get; set; }

    void BindingContextChanged();
}

public interface IBindingContextOwner<TViewModel> : IBindingContextOwner
{
    TViewModel ViewModel { get; set; }
}
