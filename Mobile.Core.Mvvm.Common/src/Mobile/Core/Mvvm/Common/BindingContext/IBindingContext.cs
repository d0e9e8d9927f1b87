/*
 * Marker type for binding contexts, which must raise property change notices.
 */
using System.ComponentModel;

namespace Mobile.Core.Mvvm.Common.BindingContext;

public interface IBindingContext : INotifyPropertyChanged
{
}
