/*
 * Lists an order's documents in a vertical RecyclerView so the form editor can pick an image, and
 * opens an image preview when the view model asks for it. InitView finds the text views and builds
 * the adapter over the view model's ItemsCollection. DoBind then ties the title, order number,
 * hint, empty-state text, items and tap and long-press commands to the view model. When the view
 * model requests the preview route, the preview fragment is opened in this fragment's own
 * container and receives the navigation parameter.
 */
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.Mobile.Core.ViewModels.Order.Forms.DocumentsPicker;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Forms;

/// <summary>
/// The order's documents, from which the form editor takes an image: a downloaded image opens its
/// preview in the same container.
/// </summary>
public class OrderFormDocumentPickerFragment : SMBaseBaseFragment<OrderFormDocumentPickerViewModel>
{
    private TextView titleTextView;
    private TextView orderNumberTextView;
    private TextView hintTextView;
    private TextView emptyTextView;
    private RecyclerView documentsRecyclerView;
    private FormsDocumentsItemsAdapter adapter;

    protected override int ResourceLayoutId => Resource.Layout.fragment_order_form_document_picker;

    protected override void OnNavigateRequested(NavigationRoutes navigationRoute, object navigationParam = null)
    {
        base.OnNavigateRequested(navigationRoute, navigationParam);

        if (navigationRoute == NavigationRoutes.OrderFormsDocumentPreview)
        {
            // Runs only after the base handling, uses this fragment's own Id as the target
            // container and passes navigationParam through unchanged.
            NavigateToFragment(Id, new OrderFormImagePreviewFragment(), navigationParam, ParentFragmentManager);
        }
    }

    protected override void ViewModelCreated()
    {
        // Assigned ahead of base.ViewModelCreated, so the container id is already set when the
        // base call runs.
        ViewModel.ErrorBannerContainerIdentifier = Resource.Id.form_document_picker_error_banner_container;
        base.ViewModelCreated();
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderFormDocumentPickerViewModel>, OrderFormDocumentPickerViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        // These bindings use the fields assigned in InitView, so they would be null if binding ran
        // before InitView.
        bindingSet.Bind(titleTextView).For(v => v.Text).To(vm => vm.Title);
        bindingSet.Bind(orderNumberTextView).For(v => v.Text).To(vm => vm.OrderNumber);
        bindingSet.Bind(hintTextView).For(v => v.Text).To(vm => vm.FileTypeHint);
        bindingSet.Bind(emptyTextView).For(v => v.Text).To(vm => vm.NoDocumentsTitle);
        bindingSet.Bind(emptyTextView).For(v => v.BindVisible()).To(vm => vm.IsEmpty);

        bindingSet.Bind(adapter).For(v => v.Items).To(vm => vm.ItemsCollection).OneWay();
        bindingSet.Bind(adapter).For(v => v.SelectionChangedCommand).To(vm => vm.ItemSelectedCommand);
        bindingSet.Bind(adapter).For(v => v.LongClickCommand).To(vm => vm.LongPressCommand);
    }

    protected override void InitView()
    {
        base.InitView();

        titleTextView = View.FindViewById<TextView>(Resource.Id.form_document_picker_title);
        orderNumberTextView = View.FindViewById<TextView>(Resource.Id.form_document_picker_order_number);
        hintTextView = View.FindViewById<TextView>(Resource.Id.form_document_picker_hint);
        emptyTextView = View.FindViewById<TextView>(Resource.Id.form_document_picker_empty);
        documentsRecyclerView = View.FindViewById<RecyclerView>(Resource.Id.form_document_picker_recyclerview);
        documentsRecyclerView.SetLayoutManager(new LinearLayoutManager(RequireActivity()));
        // The adapter starts from the current ItemsCollection, and the OneWay Items binding in
        // DoBind then feeds it whatever value the view model holds.
        adapter = new FormsDocumentsItemsAdapter(ViewModel.ItemsCollection);
        documentsRecyclerView.SetAdapter(adapter);
    }
}
