/*
 * Binds one settings row. It shows the setting title and the active option text, and the option
 * text is visible only while IsActiveOption is true. Both text views are found inside homeLayout,
 * not searched for across the whole item view.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Veltenex.Mobile.Core.ViewModels.Settings;
using Veltenex.Mobile.Droid.Extensions;
using static Android.Views.View;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class SettingItemViewHolder : BaseItemViewHolder<SettingItemViewModel>
    {
        private LinearLayout homeViewLayout;
        private TextView orderTypeTitleTextView;
        private TextView orderTypeTextView;

        public SettingItemViewHolder(View itemView) : base(itemView)
        {
            // Later lookups are scoped to this layout. If homeLayout is absent, homeViewLayout is
            // null and the next line throws NullReferenceException.
            homeViewLayout = itemView.FindViewById<LinearLayout>(Resource.Id.homeLayout);
            orderTypeTitleTextView = homeViewLayout.FindViewById<TextView>(Resource.Id.titleTextView);
            orderTypeTextView = homeViewLayout.FindViewById<TextView>(Resource.Id.typeTextView);
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<SettingItemViewModel>, SettingItemViewModel> bindingSet)
        {
            bindingSet.Bind(orderTypeTitleTextView)
                     .For(v => v.Text).To(vm => vm.Title);

            // This binding is two-way, so ActiveOption can receive the text view's value as well
            // as supply it.
            bindingSet.Bind(orderTypeTextView)
                      .For(v => v.Text).To(vm => vm.ActiveOption).TwoWay();
            // When IsActiveOption is false, the option text is hidden and the title stands alone.
            bindingSet.Bind(orderTypeTextView)
                     .For(v => v.BindVisible()).To(vm => vm.IsActiveOption);
        }
    }
}
