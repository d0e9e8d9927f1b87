/*
 * Supplies the new-payment page with its title and the captions for the card, check and cash
 * choices, and keeps the MakePaymentParameter it receives through navigation in Param.
 */
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Mobile.Core.Mvvm.Common.Navigation;

namespace Veltenex.Mobile.Core.ViewModels.Order.Payment;

public class OrderNewPaymentViewModel : SMBasePageViewModel, IPageParameter<MakePaymentParameter>
{
    public OrderNewPaymentViewModel()
    {
    }

    public MakePaymentParameter Param { get; set; }

    public string Title => AppStrings.NewPayment;

    public string CardTitle => AppStrings.Card;

    public string CheckTitle => AppStrings.Check;

    public string CashTitle => AppStrings.Cash;
}
