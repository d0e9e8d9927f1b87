/*
 * Limits an amount field in payment fragments: while layout events are subscribed, every text
 * change is parsed with the payment culture, and a value over 999999.99 is reverted to the last
 * accepted text.
 */
namespace Veltenex.Mobile.Droid.Views.Abstract;

using System.Globalization;
using Android.Text;
using Android.Runtime;
using Android.Widget;
using Core;
using Core.ViewModels.Abstract;

public abstract class PaymentTypeBaseFragment<TViewModel> : SMBaseNoToolbarClosableFragment<TViewModel>, IPaymentTypeBaseFragment where TViewModel : class, INavigationViewModel
{
	protected abstract EditText AmountEditText { get; }

    string previousAmount = "";
    
	public override void OnStop()
	{
		if (ViewModel != null)
		{
			base.OnStop();
		}
	}

	[Preserve]
	protected override void SubscribeForLayoutEvents()
	{
		base.SubscribeForLayoutEvents();
        AmountEditText.TextChanged += HandleLimitMaxAmount;
	}

	[Preserve]
	protected override void UnsubscribeForLayoutEvents()
	{
		base.UnsubscribeForLayoutEvents();
        AmountEditText.TextChanged -= HandleLimitMaxAmount;
	}

    protected virtual void HandleLimitMaxAmount(object o, TextChangedEventArgs e)
    {
        var view = AmountEditText;

        if (decimal.TryParse(view.Text, NumberStyles.Any, Constants.PaymentCulture, out var newAmount))
        {
            if(newAmount > 999999.99m)
            {
                // Reverting raises TextChanged again, so the restored text runs through this
                // handler and is stored as accepted.
                view.Text = previousAmount;
                view.SetSelection(view.Text.Length);
                return;
            }
        }

        // Text that fails to parse, such as an empty field, is accepted and remembered too.
        previousAmount = view.Text;
    }
}
