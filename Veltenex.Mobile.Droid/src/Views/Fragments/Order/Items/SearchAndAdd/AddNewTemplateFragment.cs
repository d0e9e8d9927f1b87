/*
 * Shows the screen for adding a template item with a quantity to an order. InitView looks up the
 * views, turns the quantity field into a whole-number input and builds the components list with
 * its adapter. DoBind then ties those views, the adapter and the quantity controller to the view
 * model. The bindings target the fields that InitView fills, so InitView has to run before DoBind.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.ViewModels.Order.Items.SearchAndAdd;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Items.SearchAndAdd.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Items.SearchAndAdd
{
    public class AddNewTemplateFragment : BaseAddItemWithComponentsClosableFragment<AddNewTemplateViewModel>
    {
        #region Controls

        private TextView? toolbarTitleTextView;
        private TextView? addNewTemplateTitle;
        private TextView? addNewTemplateText;
        private TextInputLayout? addNewTemplateInputLayout;
        private RecyclerView? addNewTemplateRecyclerView;
        private AddItemsComponentsItemsAdapter? adapter;
        private MaterialButton? addButton;

        #endregion

        #region Fields

        /// <summary>
        /// Owns the quantity field's parsing. The two-way binding exchanges its Number property,
        /// not the raw text, with TemplateQtyValue.
        /// </summary>
        private EditTextIntFormatController? QuantityController;

        #endregion

        #region Properties

        protected override int ResourceLayoutId => Resource.Layout.add_new_template_fragment;

        #endregion

        #region Init

        protected override void InitView()
        {
            base.InitView();

            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_tv);
            addNewTemplateTitle = View.FindViewById<TextView>(Resource.Id.new_template_title);
            addNewTemplateText = View.FindViewById<TextView>(Resource.Id.new_template_tv);
            addNewTemplateInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.new_template_input_layout);
            addButton = View.FindViewById<MaterialButton>(Resource.Id.add_new_template_button);

            // Limits the field to at most six digits, so the largest accepted value is 999999. If
            // the input layout is not found, the null-conditional leaves the controller null.
            QuantityController = addNewTemplateInputLayout?.EditText.FormatAsInt(maxDigits: 6);

            // Creates the adapter that DoBind binds to ItemsCollection, so the adapter exists
            // before any binding is made.
            InitRecyclerView();
        }

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<AddNewTemplateViewModel>, AddNewTemplateViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(toolbarTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.Title)
                .OneWay();

            bindingSet.Bind(adapter)
                .For(v => v.Items)
                .To(vm => vm.ItemsCollection)
                .OneWay();

            // Forwards row selections in the components list to ItemSelectedCommand.
            bindingSet.Bind(adapter)
                .For(v => v.SelectionChangedCommand)
                .To(vm => vm.ItemSelectedCommand);

            bindingSet.Bind(addNewTemplateTitle)
                .For(v => v.Text)
                .To(vm => vm.ItemNumber);

            bindingSet.Bind(addNewTemplateText)
                .For(v => v.Text)
                .To(vm => vm.Description);

            bindingSet.Bind(addNewTemplateInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.TemplateQtyString);

            // Two-way, so typed digits update TemplateQtyValue, and a value set by the view model
            // is shown in the field.
            bindingSet.Bind(QuantityController)
                .For(v => v.Number)
                .To(vm => vm.TemplateQtyValue)
                .TwoWay();

            bindingSet.Bind(addButton)
                .For(v => v.Text)
                .To(vm => vm.AddToWorkOrderString);

            // Tapping the button runs AddToQuoteCommand, while the button's label comes from
            // AddToWorkOrderString.
            bindingSet.Bind(addButton)
                .For(v => v.BindClick())
                .To(vm => vm.AddToQuoteCommand)
                .OneWay();
        }

        private void InitRecyclerView()
        {
            addNewTemplateRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.new_template_rv);
            // Arranges the component rows in a vertical list.
            addNewTemplateRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));

            adapter = new AddItemsComponentsItemsAdapter();

            addNewTemplateRecyclerView.SetAdapter(adapter);
        }

        #endregion
    }
}
