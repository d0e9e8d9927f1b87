/*
 * Builds the Android screen for adding a flat-rate entry to a work order and wires its views to an
 * AddNewFlatRateViewModel. InitView looks up the layout's views, wraps the quantity field in an
 * integer formatter and sets up the components list. DoBind then connects those views to the view
 * model: read-only texts, a two-way quantity, a price dropdown and the add command. Every binding
 * targets a field that InitView or InitRecyclerView assigns, so those must run before DoBind or
 * the bindings receive null views.
 */
using AndroidX.RecyclerView.Widget;
using CommunityToolkit.Mvvm.Input;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Veltenex.Mobile.Droid.Extensions;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Mvvm.Droid.Extensions;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Items.SearchAndAdd.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.SearchAndAdd
{
    public class AddNewFlatRateFragment : BaseAddItemWithComponentsClosableFragment<AddNewFlatRateViewModel>
    {
        private TextView toolbarTitleTextView;
        private TextView addNewFlatRateTitle;
        private TextView addNewFlatRateText;
        private TextInputLayout addNewFlatRateQuantityInputLayout;
        private TextInputLayout addNewFlatRatePriceInputLayout;
        private AutoCompleteTextView addNewFlatRatePriceTextView;
        private DropdownItemsAdapter addNewFlatRatePriceItemsAdapter;
        private RecyclerView addNewFlatRateRecyclerView;
        private AddItemsComponentsItemsAdapter adapter;
        private MaterialButton addButton;

        private EditTextIntFormatController QuantityController;

        protected override int ResourceLayoutId => Resource.Layout.fragment_add_new_flat_rate;

        protected override void InitView()
        {
            base.InitView();

            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.AddNewItemToolbar_Title);
            
            addNewFlatRateTitle = View.FindViewById<TextView>(Resource.Id.AddNewFlatRateTitle);
            addNewFlatRateText = View.FindViewById<TextView>(Resource.Id.AddNewFlatRateText);
            addNewFlatRateQuantityInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.AddNewFlatRateQty);
            addNewFlatRatePriceInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.AddNewFlatRatePrice);
            addNewFlatRatePriceTextView = View.FindViewById<MaterialAutoCompleteTextView>(Resource.Id.AddNewFlatRatePriceTextView);
            // The price list adapter is taken from the autocomplete view rather than created here,
            // so the dropdown binding feeds the adapter the view already displays.
            addNewFlatRatePriceItemsAdapter = addNewFlatRatePriceTextView.GetDropdownItemsAdapter();
            addButton = View.FindViewById<MaterialButton>(Resource.Id.AddNewItem_Add_Button);
            
            // Passes 6 to the integer formatter. The null-conditional leaves QuantityController
            // null when the layout has no quantity input.
            QuantityController = addNewFlatRateQuantityInputLayout?.EditText.FormatAsInt(6);

            // Runs last so that the adapter field exists before DoBind binds its items and
            // selection.
            InitRecyclerView();
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<AddNewFlatRateViewModel>, AddNewFlatRateViewModel> bindingSet)
        {
            base.DoBind(bindingSet);
            
            bindingSet.Bind(toolbarTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.Title)
                .OneWay();

            // One-way only: the list shows ItemsCollection and never writes back to the view
            // model.
            bindingSet.Bind(adapter)
                .For(v => v.Items)
                .To(vm => vm.ItemsCollection)
                .OneWay();

            // A tap on a component row goes to ItemSelectedCommand.
            bindingSet.Bind(adapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.ItemSelectedCommand);
            
            bindingSet.Bind(addNewFlatRateTitle)
                .For(v => v.Text)
                .To(vm => vm.ItemNumber);
            
            bindingSet.Bind(addNewFlatRateText)
                .For(v => v.Text)
                .To(vm => vm.Description);
            
            // Binds to the formatter's parsed Number rather than the raw text. Two-way, so a typed
            // quantity updates FlatRateQtyValue and a view-model change refills the field.
            bindingSet.Bind(QuantityController)
                .For(v => v.Number)
                .To(vm => vm.FlatRateQtyValue)
                .TwoWay();
            
            bindingSet.Bind(addNewFlatRateQuantityInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.FlatRateQtyString);
 
            bindingSet.Bind(addNewFlatRatePriceInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.FlatRatePriceString);

            // Shows or hides the whole price input as ShouldDisplayPrices changes.
            bindingSet.Bind(addNewFlatRatePriceInputLayout)
                .For(v => v.BindVisible())
                .To(vm => vm.ShouldDisplayPrices);

            // The price field's text mirrors the dropdown's SelectedOption, so a choice made in
            // the list appears in the field.
            bindingSet.Bind(addNewFlatRatePriceInputLayout)
                .For(v => v.EditText.Text)
                .To(vm => vm.FlatRatePriceDropdown.SelectedOption);

            // The dropdown object itself is the item source for the adapter.
            bindingSet.Bind(addNewFlatRatePriceItemsAdapter)
                .For(v => v.Items)
                .To(vm => vm.FlatRatePriceDropdown)
                .OneWay();
            
            // Option picks go to the dropdown's own command, which is separate from the add
            // command.
            bindingSet.Bind(addNewFlatRatePriceItemsAdapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.FlatRatePriceDropdown.SelectionChangedCommand);
            
            bindingSet.Bind(addButton)
                .For(v => v.Text)
                .To(vm => vm.AddToWorkOrderString);

            // Tapping the add button runs AddToOrderCommand.
            bindingSet.Bind(addButton)
                .For(v => v.BindClick())
                .To(vm => vm.AddToOrderCommand)
                .OneWay();
        }
        
        private void InitRecyclerView()
        {
            addNewFlatRateRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.AddNewFlatRateRecyclerView);
            // RequireActivity throws if the fragment is not attached to an activity, so this needs
            // an attached fragment.
            addNewFlatRateRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
            // Created with no items. The Items binding in DoBind fills it later.
            adapter = new AddItemsComponentsItemsAdapter(null);
            addNewFlatRateRecyclerView.SetAdapter(adapter);
        }
    }
}
