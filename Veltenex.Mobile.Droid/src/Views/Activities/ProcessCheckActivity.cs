/*
 * Reads the balance due from the launching intent and wires the front, back and process buttons.
 * The two previews and the process button follow the images FTNIManager reports. Each capture
 * writes the photo to the private documents folder under the front or back file name and then
 * refreshes the previews. Processing sends the balance to FTNIManager and reports the outcome
 * through ScanningCallbacks.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Mobile.Core.CheckScanner.Common.FTNI;
using Mobile.Core.CheckScanner.Common.Interfaces;
using Mobile.Core.Common.Droid;
using Mobile.Core.Utilities;
using TinyIoC;
using Veltenex.Mobile.Core.Managers.CheckScanner;
using CheckFiles = Mobile.Core.CheckScanner.Common.Constants.Constants;

namespace Veltenex.Mobile.Droid.Views.Activities;

/// <summary>
/// Check scanning: the user photographs the front and the back of the check, then the check is
/// deposited for the balance due through the scanning session the payment page started. A
/// deposit closes the screen; an error shows its message, clears the photos it names and
/// closes the screen when it ends the session.
/// </summary>
[Activity]
public class ProcessCheckActivity : BaseCoreCompatActivity
{
    private double balanceDue;
    private ImageView frontImageView;
    private ImageView backImageView;
    private Button processButton;
    private TextView messageTextView;

    [Inject] public FTNIManager FTNIManager { get; set; }
    [Inject] public ICheckScannerStrings CheckScannerStrings { get; set; }
    [Inject] public ICoreMediaPicker MediaPicker { get; set; }
    [Inject] public IPathUtility PathUtility { get; set; }
    [Inject] public ScanningCallbacks ScanningCallbacks { get; set; }

    protected override int LayoutResource => Resource.Layout.activity_process_check;

    protected override int ToolbarResource => Resource.Id.toolbar;

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Defaults to 0 when the extra is absent. The same value is shown on screen and sent for
        // deposit.
        balanceDue = Intent.GetDoubleExtra(ExtraId.BalanceDueKey, 0);
        FindViewById<TextView>(Resource.Id.processCheckTitleTextView).Text = CheckScannerStrings.ProcessCheckPageTitle;
        FindViewById<TextView>(Resource.Id.processCheckAmountTextView).Text = CheckScannerStrings.DoubleToString(balanceDue);
        frontImageView = FindViewById<ImageView>(Resource.Id.processCheckFrontImageView);
        backImageView = FindViewById<ImageView>(Resource.Id.processCheckBackImageView);
        messageTextView = FindViewById<TextView>(Resource.Id.processCheckMessageTextView);

        var frontButton = FindViewById<Button>(Resource.Id.processCheckFrontButton);
        frontButton.Text = CheckScannerStrings.Front;
        // Both sides use one capture method and differ only in the file name they write.
        frontButton.Click += async (sender, args) => await CaptureAsync(CheckFiles.CHECK_FRONT_FILENAME);
        var backButton = FindViewById<Button>(Resource.Id.processCheckBackButton);
        backButton.Text = CheckScannerStrings.Back;
        backButton.Click += async (sender, args) => await CaptureAsync(CheckFiles.CHECK_BACK_FILENAME);
        processButton = FindViewById<Button>(Resource.Id.processCheckButton);
        processButton.Text = CheckScannerStrings.ProcessCheckButtonText;
        processButton.Click += async (sender, args) => await ProcessAsync();

        ShowImages();
    }

    private async Task CaptureAsync(string fileName)
    {
        // A null result leaves the files and previews unchanged.
        var photo = await MediaPicker.CapturePhotoAsync();

        if (photo != null)
        {
            PathUtility.CreateFile(await photo.GetFileAsArrayAsync(), PathUtility.GetAbsolutePath(DocumentPaths.PrivateDocuments, fileName));
            ShowImages();
        }
    }

    private async Task ProcessAsync()
    {
        // Disabled before the call so a second tap cannot start another deposit while this one
        // runs. Only ShowImages turns it back on, after an error that keeps the screen open.
        processButton.Enabled = false;
        messageTextView.Text = CheckScannerStrings.ProcessingCheck;

        var response = await FTNIManager.ProcessCheck(balanceDue);

        if (response.CheckSubmitSuccessful)
        {
            // Success is reported before the close notification, and the activity finishes right
            // after.
            await ScanningCallbacks.NotifySuccessfulResponse(response);
            ScanningCallbacks.NotifyCloseAfterSuccess();
            Finish();
            return;
        }

        messageTextView.Text = response.FTNIError.Message;
        await ScanningCallbacks.NotifyCloseAfterError(response);

        // These two resolutions end the screen. Any other resolution keeps it open and refreshes
        // the previews, which also decides whether the button comes back.
        if (response.FTNIError.Resolution is ErrorResolution.CloseScanner or ErrorResolution.RestartSession)
        {
            Finish();
            return;
        }

        ShowImages();
    }

    private void ShowImages()
    {
        frontImageView.SetImageBitmap(LoadImage(front: true));
        backImageView.SetImageBitmap(LoadImage(front: false));
        // Processing is allowed only when both sides are present.
        processButton.Enabled = FTNIManager.HasFrontImage() && FTNIManager.HasBackImage();
    }

    private Bitmap LoadImage(bool front)
    {
        // A missing side gives a null bitmap, which clears that preview.
        if (!(front ? FTNIManager.HasFrontImage() : FTNIManager.HasBackImage()))
        {
            return null;
        }

        var image = FTNIManager.GetImage(front);
        return BitmapFactory.DecodeByteArray(image, 0, image.Length);
    }
}
