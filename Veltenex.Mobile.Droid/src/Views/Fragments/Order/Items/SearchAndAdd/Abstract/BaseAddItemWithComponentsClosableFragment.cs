/*
 * Abstract base for Android fragments that show an "all items" panel: an include-items label, a
 * selected-count label, an include-all switch and a separator. InitView first calls the base setup
 * and then looks up these views in the fragment's View. DoBind then binds them to the view model.
 * The fields are null until InitView has run, so the bindings depend on it having run first.
 */
using System.Linq.Expressions;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.SwitchMaterial;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Converters;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd.Abstract;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.SearchAndAdd.Abstract
{
    /// <summary>
    /// The constraint on TViewModel guarantees that IncludeItemsTitle,
    /// IncludedSelectedItemsCountTitle, IncludeAllItems and HasIncludedItems exist for DoBind.
    /// </summary>
    public abstract class
        BaseAddItemWithComponentsClosableFragment<TViewModel>
        : SMBaseClosableFragment<TViewModel>
        where TViewModel : BaseAddItemWithComponentsFeedViewModel
    {
        /// <summary>
        /// Assigned only in InitAllItemsLayout.
        /// </summary>
        private View allItemsLayout;
        private TextView includeItemsTextView;
        private TextView itemsSelectedCountTextView;
        private SwitchMaterial includeAllItemsSwitch;
        private View itemComponentSeparator;

        protected override void InitView()
        {
            base.InitView();

            InitAllItemsLayout();
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<TViewModel>, TViewModel> bindingSet)
        {
            // Base bindings are kept. The switch binding below is two-way, so toggling it writes
            // IncludeAllItems back to the view model.
            base.DoBind(bindingSet);

            // IncludeItems Text
            bindingSet.Bind(includeItemsTextView)
                .For(v => v.Text)
                .To(vm => vm.IncludeItemsTitle);

            // IncludeItems Selected Count Text
            bindingSet.Bind(itemsSelectedCountTextView)
                .For(v => v.Text)
                .To(vm => vm.IncludedSelectedItemsCountTitle);
            
            // Include All Items Switch
            bindingSet.Bind(includeAllItemsSwitch)
                .For(v => v.Checked)
                .To(vm => vm.IncludeAllItems)
                .TwoWay();

            // The separator and the whole panel are bound to the same HasIncludedItems flag
            // through the same converter, so they show and hide together.
            bindingSet.Bind(itemComponentSeparator)
                .For(v => v.Visibility)
                .To(vm => vm.HasIncludedItems)
                .WithConversion<BoolVisibilityGoneConverter>();
            
            bindingSet.Bind(allItemsLayout)
                .For(v => v.Visibility)
                .To(vm => vm.HasIncludedItems)
                .WithConversion<BoolVisibilityGoneConverter>();
        }

        /// <summary>
        /// FindViewById returns null when an id is missing, so every subclass layout must contain
        /// all five ids.
        /// </summary>
        private void InitAllItemsLayout()
        {
            /* All Items Layout*/
            allItemsLayout = View.FindViewById<View>(Resource.Id.features_info_all_items_layout);

            // Include Items Text
            includeItemsTextView = View.FindViewById<TextView>(Resource.Id.features_all_items_text);
            // All Items Count Text
            itemsSelectedCountTextView = View.FindViewById<TextView>(Resource.Id.features_all_items_count_text);

            // IncludeAllItems Switch
            includeAllItemsSwitch = View.FindViewById<SwitchMaterial>(Resource.Id.features_all_items_switch);

            // Items Separator
            itemComponentSeparator = View.FindViewById<View>(Resource.Id.features_items_items_separator);
        }
    }
}
