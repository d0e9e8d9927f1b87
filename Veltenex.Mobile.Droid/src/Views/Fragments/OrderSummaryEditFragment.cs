/*
 * A fragment for editing an order summary's address, state and work type. InitView looks up the
 * toolbar title, save button, four text input layouts and two dropdown text views with their
 * adapters, and stores them in fields. DoBind then connects each one to OrderSummaryEditViewModel.
 * Hints, the title and the save text follow view-model titles. Field text binds two-way, and each
 * dropdown's items and selection command come from the view-model's dropdown objects. DoBind hands
 * the binding set whatever the fields hold when it runs, so the lookups must have filled them
 * first.
 */
using Android.Text;
using Veltenex.Mobile.Droid.InputFilters;
using Android.Widget;
using CommunityToolkit.Mvvm.Input;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Common.Collections;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.ViewModels.Order.Summary;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments;

public class OrderSummaryEditFragment : SMBaseClosableFragment<OrderSummaryEditViewModel>
{

    /// <summary>
    /// Like the other view fields, this stays null until InitView finds it in the inflated layout.
    /// </summary>
    private TextView? toolbarTitleTextView;

    private MaterialButton? saveButton;

    private TextInputLayout? address1InputLayout;

    private TextInputLayout? address2InputLayout;

    private TextInputLayout? cityInputLayout;

    private TextInputLayout? zipInputLayout;

    private TextInputLayout? stateInputLayout;

    private AutoCompleteTextView? stateDropdownTextView;

    private TextInputLayout? workTypesInputLayout;

    private AutoCompleteTextView? workTypesDropdownTextView;

    /// <summary>
    /// Adapters taken from the dropdown text views, not created here; DoBind binds their Items and
    /// SelectionChangedCommand.
    /// </summary>
    private DropdownItemsAdapter? stateDropdownItemsAdapter;

    private DropdownItemsAdapter? workTypesDropdownItemsAdapter;

    protected override int ResourceLayoutId => Resource.Layout.OrderSummaryEditFragment;

    protected override void DoBind(global::Mobile.Core.Mvvm.Common.Bindings.Base.BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<OrderSummaryEditViewModel>, OrderSummaryEditViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(toolbarTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);

        // The save button gets two bindings, one for clicks and one for text: a tap runs
        // SaveCommand, and the label follows SaveButtonTitle.
        bindingSet.Bind(saveButton)
            .For(v => v.BindClick())
            .To(vm => vm.SaveCommand);

        bindingSet.Bind(saveButton)
            .For(v => v.Text)
            .To(vm => vm.SaveButtonTitle);

        bindingSet.Bind(address1InputLayout)
            .For(v => v.Hint)
            .To(vm => vm.Address1Title);

        // Text binds through the layout's inner EditText, so typing updates Address1 and changes
        // to Address1 refill the field; the address, city and zip fields below repeat this
        // pattern.
        bindingSet.Bind(address1InputLayout)
            .For(v => v.EditText.Text)
            .To(vm => vm.Address1)
            .TwoWay();

        bindingSet.Bind(address2InputLayout)
            .For(v => v.Hint)
            .To(vm => vm.Address2Title);

        bindingSet.Bind(address2InputLayout)
            .For(v => v.EditText.Text)
            .To(vm => vm.Address2)
            .TwoWay();

        bindingSet.Bind(cityInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.CityTitle);

        bindingSet.Bind(cityInputLayout)
            .For(v => v.EditText.Text)
            .To(vm => vm.City)
            .TwoWay();

        bindingSet.Bind(zipInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.ZipTitle);

        bindingSet.Bind(zipInputLayout)
            .For(v => v.EditText.Text)
            .To(vm => vm.Zip)
            .TwoWay();


        #region State

        bindingSet.Bind(stateInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.StateTitle);

        // The state field's text is tied two-way to the dropdown's SelectedOption, so picking or
        // typing a state writes back to the view model.
        bindingSet.Bind(stateInputLayout)
            .For(v => v.EditText.Text)
            .To(vm => vm.StateDropdown.SelectedOption)
            .TwoWay();

        // The adapter's items come one-way from the StateDropdown object itself, so list changes
        // reach the view but the adapter never writes back.
        bindingSet.Bind(stateDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.StateDropdown)
            .OneWay();

        // Selections made through the adapter are reported to the view model through this command.
        bindingSet.Bind(stateDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.StateDropdown.SelectionChangedCommand);


        #endregion

        #region WorkTypes

        bindingSet.Bind(workTypesInputLayout)
            .For(v => v.Hint)
            .To(vm => vm.WorkTypeTitle);

        // The work-type dropdown uses the same three bindings as the state dropdown: two-way
        // selected text, one-way items and a selection command.
        bindingSet.Bind(workTypesInputLayout)
            .For(v => v.EditText.Text)
            .To(vm => vm.WorkTypeDropdown.SelectedOption)
            .TwoWay();

        bindingSet.Bind(workTypesDropdownItemsAdapter)
            .For(v => v.Items)
            .To(vm => vm.WorkTypeDropdown)
            .OneWay();

        bindingSet.Bind(workTypesDropdownItemsAdapter)
            .For(v => v.SelectionChangedCommand)
            .To(vm => vm.WorkTypeDropdown.SelectionChangedCommand);

        #endregion

    }

    protected override void InitView()
    {
        base.InitView();

        InitToolbarContent();
        InitViewContent();
    }

    private void InitToolbarContent()
    {
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbarTitleTextView);

        // The save button is searched for in Toolbar, not in the fragment's View, so it stays null
        // when there is no toolbar.
        saveButton = Toolbar
            ?.FindViewById<MaterialButton>(Resource.Id.saveButton);
    }

    private void InitViewContent()
    {
        InitInputLayouts();
        InitDropDowns();
    }

    private void InitInputLayouts()
    {
        address1InputLayout = View.FindViewById<TextInputLayout>(Resource.Id.address1InputLayout);
        address2InputLayout = View.FindViewById<TextInputLayout>(Resource.Id.address2InputLayout);

        cityInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.cityInputLayout);

        zipInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.zipInputLayout);
        // SetFilters replaces the EditText's whole filter array, so any filters set in the layout,
        // such as a max length, are dropped and only the regex filter built from ZipCodePattern
        // remains; ViewModel must already be set here.
        zipInputLayout
            ?.EditText
            ?.SetFilters(new IInputFilter[] {
                new RegexInputFilter(ViewModel.ZipCodePattern)
            });
    }

    private void InitDropDowns()
    {
        stateInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.stateInputLayout);

        stateDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.stateDropdownTextView);
        // The adapter comes from the AutoCompleteTextView, so binding to it drives the dropdown
        // list shown under the state field.
        stateDropdownItemsAdapter = stateDropdownTextView.GetDropdownItemsAdapter();

        workTypesInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.workTypesInputLayout);

        workTypesDropdownTextView = View.FindViewById<AutoCompleteTextView>(Resource.Id.workTypesDropdownTextView);
        workTypesDropdownItemsAdapter = workTypesDropdownTextView.GetDropdownItemsAdapter();
    }

}
