/*
 * Feed item base whose property changed and changing notices are raised through the main thread,
 * so items updated from background work still notify bound views there.
 */
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Mvvm.Common.ViewModels;
using System.ComponentModel;

namespace Veltenex.Mobile.Core.ViewModels.Abstract;

public class SMFeedItemViewModel : FeedItemViewModel
{
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            base.OnPropertyChanged(e);
        });
    }

    protected override void OnPropertyChanging(PropertyChangingEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            base.OnPropertyChanging(e);
        });
    }
}
