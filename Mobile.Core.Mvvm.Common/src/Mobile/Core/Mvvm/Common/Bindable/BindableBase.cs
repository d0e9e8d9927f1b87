using CommunityToolkit.Mvvm.ComponentModel;
using Mobile.Core.Mvvm.Common.BindingContext;

namespace Mobile.Core.Mvvm.Common.Bindable;

// Observable base of view models: SetProperty/OnPropertyChanged come from the toolkit's ObservableObject.
public abstract class BindableBase : ObservableObject, IBindingContext
{
}
