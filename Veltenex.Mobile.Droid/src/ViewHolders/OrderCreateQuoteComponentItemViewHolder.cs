/*
 * Shows one selectable component in a quote list: a checkbox, a quantity field, an item number and
 * a description that can be cut short with a link. The constructor finds the child views and wraps
 * the quantity field's EditText in a decimal format controller. DoBind ties the checkbox and that
 * controller two-way to the view model and binds the other views one-way. The description goes
 * through the holder's own DescriptionValue property, so its setter can skip unchanged text and
 * add the link that runs ShowMoreCommand.
 */
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Utilities;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Utilities.FormatControllers;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class OrderCreateQuoteComponentItemViewHolder
        : BaseItemViewHolder<ComponentItemViewModel>
    {
        private CheckBox itemComponentCheckbox;
        private TextInputLayout itemComponentInputLayout;
        private TextView itemComponentTitle;
        private TextView itemComponentText;
        /// <summary>
        /// Resolved once for each holder when it is constructed, and used as the colour of the More
        /// link.
        /// </summary>
        private readonly Color linkColor = ResourceExtensions.GetColor(Resource.Color.link);
        private readonly SmEditTextDecimalFormatController QuantityController;


        public OrderCreateQuoteComponentItemViewHolder(View itemView) : base(itemView)
        {
            itemComponentCheckbox = itemView.FindViewById<CheckBox>(Resource.Id.itemComponentCheckbox);
            itemComponentInputLayout = itemView.FindViewById<TextInputLayout>(Resource.Id.itemComponentInputLayout);
            itemComponentTitle = itemView.FindViewById<TextView>(Resource.Id.itemComponentTitle);
            itemComponentText = itemView.FindViewById<TextView>(Resource.Id.itemComponentText);
            // Null when the layout has no itemComponentInputLayout, because the ?. lookup stops
            // before FormatAsDecimal is called.
            QuantityController = itemComponentInputLayout?.EditText.FormatAsDecimal(6, 5, true);
        }

        public string DescriptionValue
        {
            get
            {
                return itemComponentText.Text;
            }
            set
            {
                // The comparison ignores case, so text that differs only in letter case keeps the
                // current display and does not rebuild the link.
                if (itemComponentText.Text.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
                // The lambda reads ViewModel when the link is tapped, so after the holder is
                // rebound it runs the command of the item it shows at that moment.
                itemComponentText.AddViewholderEllipsizableLinkedText(value, AppStrings.More, itemComponentText.MaxLines, new Action(() => ViewModel.ShowMoreCommand.Execute(null)), linkColor);
            }
        }

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<ComponentItemViewModel>, ComponentItemViewModel> bindingSet)
        {
            bindingSet.Bind(itemComponentCheckbox)
                .For(v => v.Checked)
                .To(vm => vm.IsSelected).TwoWay();

            bindingSet.Bind(itemComponentInputLayout).For(v => v.Hint).To(vm => vm.QuantityString);

            bindingSet.Bind(QuantityController).For(v => v.Number).To(vm => vm.Quantity).TwoWay();

            bindingSet.Bind(itemComponentTitle).For(v => v.Text).To(vm => vm.ItemNumber);
            bindingSet.Bind(this).For(v => v.DescriptionValue).To(vm => vm.Desсription);
        }
    }
}
