/*
 * Page view model that receives a string navigation parameter and shows it unchanged as body text
 * under a fixed contract-information title.
 */
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Mobile.Core.Mvvm.Common.Navigation;

namespace Veltenex.Mobile.Core.ViewModels.Order.Summary;

public class OrderSummaryContractViewModel : SMBasePageViewModel, IPageParameter<string>
{
    public string Param { get; set; } = null!;
    
    public string Title => AppStrings.ContractInformation;
    
    public string Text => Param;
}
