/*
 * Shows one purchase-order photo on a closable screen and lets the user replace or delete it.
 * InitView first looks up the toolbar and content views. DoBind then pushes the title, the
 * replace-button text and the current photo path from the view model, and routes the replace and
 * delete clicks to the view model's commands. The photo path reaches the image view through the
 * FilePath property rather than through a direct image binding.
 */
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.PurchaseOrder;

public class PreviewPurchaseOrderPhotoFragment : SMBaseClosableFragment<PreviewPurchaseOrderPhotoViewModel>
{
    private string _filePath;
    
    // Views
    private TextView toolbarTitleTextView;
    private Google.Android.Material.Button.MaterialButton saveButton;
    private ImageButton deleteButton;
    private ImageView documentTypeImageView;
    private Button selectImageButton;
    
    protected override int ResourceLayoutId => Resource.Layout.fragment_preview_purchase_order_photo;

    /// <summary>
    /// Binding target for the view model's CurrentPhotoPath. Each assignment stores the path and
    /// redraws the image through the string overload of SetImageBitmap. The setter reads
    /// documentTypeImageView, so it relies on InitViewContent having run before the first value
    /// arrives.
    /// </summary>
    public string FilePath
    {
        get => _filePath;
        set
        {
            _filePath = value;
            documentTypeImageView.SetImageBitmap(_filePath);
        }
    }

    protected override void DoBind(BaseBindingDescriptionSet<global::Mobile.Core.Mvvm.Droid.Views.Fragments.BaseFragment<PreviewPurchaseOrderPhotoViewModel>, PreviewPurchaseOrderPhotoViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        // Base
        bindingSet.Bind(toolbarTitleTextView).For(v => v.Text).To(vm => vm.Title);
        bindingSet.Bind(this).For(v => v.FilePath).To(vm => vm.CurrentPhotoPath);
        bindingSet.Bind(selectImageButton).For(v => v.Text).To(vm => vm.ReplaceImageButtonTitle);
        bindingSet.Bind(selectImageButton).For(v => v.BindClick()).To(vm => vm.ReplaceImageCommand);
        bindingSet.Bind(deleteButton).For(v => v.BindClick()).To(vm => vm.DeleteImageCommand);
    }

    protected override void InitView()
    {
        base.InitView();
        
        InitToolbarContent();
        InitViewContent();
    }

    private void InitToolbarContent()
    {
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.toolbar_title_tv);
        saveButton = Toolbar?.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.save_options_button);
        // The toolbar's save button is not used on this screen, and Gone hides it without leaving
        // an empty gap in the layout.
        saveButton.Visibility = Android.Views.ViewStates.Gone;
        deleteButton = Toolbar?.FindViewById<ImageButton>(Resource.Id.delete_order_imageButton);
    }
    
    private void InitViewContent()
    {
        documentTypeImageView = View.FindViewById<ImageView>(Resource.Id.document_type_imageView);
        selectImageButton = View.FindViewById<Button>(Resource.Id.select_image_button);
    }
}
