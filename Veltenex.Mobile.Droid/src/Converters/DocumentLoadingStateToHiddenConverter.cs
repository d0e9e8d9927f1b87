/*
 * One-way converter that reports a document view as hidden once any loading state has been set;
 * converting back throws.
 */
using Veltenex.Mobile.Core.ViewModels.Order.Documents;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using System;

namespace Veltenex.Mobile.Droid.Converters;

public class DocumentLoadingStateToHiddenConverter : BaseBindingConverter<DocumentLoadingState, bool>
{
    public override bool Convert(DocumentLoadingState value, object parameter)
    {
        // Returns true (hidden) for every state except NotSet, so only NotSet gives false.
        return value != DocumentLoadingState.NotSet;
    }

    public override DocumentLoadingState ConvertBack(bool value, object parameter)
    {
        throw new NotImplementedException();
    }
}
