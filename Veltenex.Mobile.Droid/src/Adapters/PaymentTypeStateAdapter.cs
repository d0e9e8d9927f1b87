using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Adapter;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Fragments;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Payments;

namespace Veltenex.Mobile.Droid.Adapters;

/// <summary>
/// The pages of the new-payment screen in tab order: card, check, cash; each gets the payment
/// parameter.
/// </summary>
public class PaymentTypeStateAdapter(FragmentManager fragmentManager, Lifecycle lifecycle, MakePaymentParameter parameter)
    : FragmentStateAdapter(fragmentManager, lifecycle)
{
    public override int ItemCount => 3;

    public override Fragment CreateFragment(int position)
    {
        Fragment fragment = position switch
        {
            0 => new OrderCardPaymentFragment(),
            1 => new OrderCheckPaymentFragment(),
            _ => new OrderCashPaymentFragment()
        };
        fragment.AddNavigationParam(parameter);
        return fragment;
    }
}
