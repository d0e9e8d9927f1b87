/*
 * One-way converter that shows a view only after document loading has finished; converting back
 * throws.
 */
using Veltenex.Mobile.Core.ViewModels.Order.Documents;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using System;
using Android.Views;

namespace Veltenex.Mobile.Droid.Converters;

public class DocumentLoadingStateToVisibilityConverter : BaseBindingConverter<DocumentLoadingState, ViewStates>
{
    public override ViewStates Convert(DocumentLoadingState value, object parameter)
    {
        // Every other state, including NotSet, gives Gone, which removes the view from layout as
        // well as hiding it.
        return value == DocumentLoadingState.LoadingComplete
            ? ViewStates.Visible
            : ViewStates.Gone;
    }

    public override DocumentLoadingState ConvertBack(ViewStates value, object parameter)
    {
        throw new NotImplementedException();
    }
}
