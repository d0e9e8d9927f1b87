/*
 * Shows the string passed as the page parameter as its text, under a fixed localized title.
 */
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Summary;

public class OrderSummaryRequestViewModel : SMBasePageViewModel, IPageParameter<string>
{
    public string Param { get; set; }

    public string Title => AppStrings.Request;

    public string Text => Param;
}
