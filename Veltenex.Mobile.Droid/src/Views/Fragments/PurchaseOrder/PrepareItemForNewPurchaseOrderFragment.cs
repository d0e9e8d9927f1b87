/*
 * Screen where a user sets up one item, mainly its quantity, before adding it to a new purchase
 * order. It looks up the same item number, description, quantity and price fields as the line edit
 * screen, plus an add button in the page body, and binds that button to SaveCommand and its label.
 * When the view model requests the CloseCreatePurchaseOrder route, it opens the create purchase
 * order screen as a closable fragment and passes the navigation parameter along.
 */
using Google.Android.Material.Button;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Google.Android.Material.TextField;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Utilities.FormatControllers;
using Veltenex.Mobile.Droid.Views.Fragments.Order.Items.Details;

namespace Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder
{
    public class PrepareItemForNewPurchaseOrderFragment : BaseOrderItemShortDetailEditFragment<PrepareItemForNewPurchaseOrderViewModel>
    {
        protected override int ResourceLayoutId => Resource.Layout.fragment_prepare_purchase_order_line;

        private TextInputLayout orderQuantityInputLayout;
        
        private MaterialButton addButton;
        
        protected SmEditTextDecimalFormatController QtyController;
        
        protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
        {
            // The base handles the route first; this override adds only the one route that leads
            // to the create screen.
            base.OnNavigateRequested(navigationRoute, navigationParam);

            if (navigationRoute == NavigationRoutes.CloseCreatePurchaseOrder)
            {
                var fragment = new CreatePurchaseOrderFragment();

                // navigationParam is forwarded unchanged, so whatever the view model sent reaches
                // the create screen.
                NavigateToClosableFragment(fragment, navigationParam);
            }
        }
        
        protected override void InitView()
        {
            base.InitView();

            InitViewContent();
            InitButtons();
        }

        protected override void DoBind(BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<PrepareItemForNewPurchaseOrderViewModel>, PrepareItemForNewPurchaseOrderViewModel> bindingSet)
        {
            base.DoBind(bindingSet);

            bindingSet.Bind(orderQuantityInputLayout)
                .For(v => v.Hint)
                .To(vm => vm.QuantityString);

            // Two-way, so the quantity typed here is kept in the view model's QtyValue, and view
            // model changes show up in the field.
            bindingSet.Bind(QtyController)
                .For(c => c.Number)
                .To(vm => vm.QtyValue)
                .TwoWay();
            
            bindingSet.Bind(addButton)
                .For(v => v.Text)
                .To(vm => vm.AddToPoString);

            bindingSet.Bind(addButton)
                .For(v => v.BindClick())
                .To(vm => vm.SaveCommand);
        }

        private void InitViewContent()
        {
            itemNumberInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.itemNumberInputLayout);
            
            descriptionInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.descriptionInputLayout);
            descriptionEditText = View.FindViewById<TextInputEditText>(Resource.Id.descriptionEditText);
            
            orderQuantityInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.orderQuantityInputLayout);
            // Same decimal controller setup as the edit-line screen; QtyController stays null if
            // qtyEditText is absent from the layout.
            QtyController = View.FindViewById<TextInputEditText>(Resource.Id.qtyEditText)?
                .FormatAsDecimal(6, 5, true);
            
            extendedPriceInputLayout = View.FindViewById<TextInputLayout>(Resource.Id.extendedPriceInputLayout);
        }

        private void InitButtons()
        {
            // Unlike the edit-line screen, the action button lives in the page layout rather than
            // in the toolbar.
            addButton = View.FindViewById<MaterialButton>(Resource.Id.addButton);
        }
    }
}
