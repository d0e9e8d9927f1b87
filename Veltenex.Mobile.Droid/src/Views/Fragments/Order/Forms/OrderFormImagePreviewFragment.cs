using Android.Widget;
using Veltenex.Mobile.Core.ViewModels.Order.Forms.DocumentsPicker;
using Veltenex.Mobile.Droid.Extensions;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Order.Forms;

/// <summary>
/// A downloaded image of the order, shown full size; Select image hands its path to the form editor.
/// </summary>
public class OrderFormImagePreviewFragment : SMBaseBaseFragment<OrderFormImagePreviewViewModel>
{
    private string filePath;
    private TextView titleTextView;
    private ImageView imageView;
    private Button selectImageButton;

    protected override int ResourceLayoutId => Resource.Layout.fragment_order_form_image_preview;

    /// <summary>
    /// Binding target for the view model's image path; each path is drawn as it comes.
    /// </summary>
    public string FilePath
    {
        get => filePath;
        set
        {
            filePath = value;
            if (value != null)
            {
                imageView.SetImageBitmap(value);
            }
        }
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderFormImagePreviewViewModel>, OrderFormImagePreviewViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(titleTextView).For(v => v.Text).To(vm => vm.Title);
        bindingSet.Bind(this).For(v => v.FilePath).To(vm => vm.FilePath);
        bindingSet.Bind(selectImageButton).For(v => v.Text).To(vm => vm.SelectImageButtonText);
        bindingSet.Bind(selectImageButton).For(v => v.BindClick()).To(vm => vm.SelectImageCommand);
    }

    protected override void InitView()
    {
        base.InitView();

        titleTextView = View.FindViewById<TextView>(Resource.Id.form_image_preview_title);
        imageView = View.FindViewById<ImageView>(Resource.Id.form_image_preview_image);
        selectImageButton = View.FindViewById<Button>(Resource.Id.form_image_preview_select_button);
    }
}
