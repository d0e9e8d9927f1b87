/*
 * Binds one component row in the search-and-add items flow: a checkbox tied two ways to selection,
 * a quantity field, the item number and a description. The quantity travels through a decimal
 * format controller wrapped around the input layout's EditText, while the layout's hint shows
 * QuantityString. The description goes through DescriptionValue, which renders the text with a
 * trailing more link that runs the view model's ShowMoreCommand.
 */
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Utilities.FormatControllers;
using System;
using Android.Graphics;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class AddItemsComponentsItemViewHolder : BaseItemViewHolder<ComponentItemViewModel>
    {
        #region Fields

        /// <summary>
        /// Color for the more link appended to the description.
        /// </summary>
        private readonly Color linkColor = Resource.Color.tidalOceanBlue.GetColor();

        private CheckBox itemComponentCheckbox;
        private TextInputLayout itemComponentInputLayout;
        private TextView itemComponentTitle;
        private TextView itemComponentText;

        /// <summary>
        /// Created in the constructor from the input layout's EditText. It is the object the
        /// Quantity binding reads and writes, and it stays null if the layout is missing.
        /// </summary>
        private readonly SmEditTextDecimalFormatController QuantityController;

        #endregion

        #region Constructors

        public AddItemsComponentsItemViewHolder(View itemView) : base(itemView)
        {
            itemComponentCheckbox = itemView.FindViewById<CheckBox>(Droid.Resource.Id.itemComponentCheckbox);
            itemComponentInputLayout = itemView.FindViewById<TextInputLayout>(Droid.Resource.Id.itemComponentInputLayout);
            itemComponentTitle = itemView.FindViewById<TextView>(Droid.Resource.Id.itemComponentTitle);
            itemComponentText = itemView.FindViewById<TextView>(Droid.Resource.Id.itemComponentText);

            QuantityController = itemComponentInputLayout?.EditText
                                                         .FormatAsDecimal(6);
        }

        #endregion

        #region Public Properties

        public string DescriptionValue
        {
            get => itemComponentText.Text;
            set
            {
                // Skips re-rendering when the shown text already matches ignoring case, so a new
                // description of "Bolt" does not replace a shown "BOLT".
                if (itemComponentText.Text.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                    return;

                // The more link calls ShowMoreCommand on whatever ViewModel the holder has when
                // tapped, so a recycled holder acts on its current row.
                itemComponentText.AddViewholderEllipsizableLinkedText(value,
                                                                      AppStrings.More,
                                                                      itemComponentText.MaxLines,
                                                                      () => ViewModel.ShowMoreCommand.Execute(null), linkColor);
            }
        }

        #endregion

        #region Base Override

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<ComponentItemViewModel>, ComponentItemViewModel> bindingSet)
        {
            bindingSet.Bind(itemComponentCheckbox)
                      .For(v => v.Checked)
                      .To(vm => vm.IsSelected)
                      .TwoWay();

            bindingSet.Bind(itemComponentInputLayout)
                      .For(v => v.Hint)
                      .To(vm => vm.QuantityString);

            // Two-way, so edits in the field flow back to Quantity through the controller's
            // Number.
            bindingSet.Bind(QuantityController)
                      .For(v => v.Number)
                      .To(vm => vm.Quantity)
                      .TwoWay();

            bindingSet.Bind(itemComponentTitle)
                      .For(v => v.Text)
                      .To(vm => vm.ItemNumber);

            bindingSet.Bind(this)
                      .For(v => v.DescriptionValue)
                      .To(vm => vm.Desсription);
        }

        #endregion
    }
}
