/*
 * Drives a full-screen progress dialog through two visual states on one reused AlertDialog.
 * StartDialogInProgress shows an animated GIF spinner and blue text, and SetDialogSuccessfull
 * swaps in a green checkmark and green text, optionally closing itself after a delay. Either
 * method creates the dialog through ProgressDialogFullBuilder on first use and reshows it if
 * hidden, so they can be called in any order and repeatedly. Strings come from ICommonStrings,
 * which is resolved from the TinyIoC container when the object is constructed.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Interfaces;
using TinyIoC;
using Color = Android.Graphics.Color;

namespace Mobile.Core.Common.Droid
{
    public class ProgressDialogFull : System.IDisposable
    {
        public ProgressDialogFull(Android.Content.Context context)
        {
            Context = context;

            DialogBuilder = new ProgressDialogFullBuilder(context);
            DialogBuilder.SetCancelable(false);
        }

        public Android.Content.Context Context;
        public AlertDialog AlertDialog { get; set; }
        public ProgressDialogFullBuilder DialogBuilder { get; set; }
        /// <summary>
        /// Resolved at construction, so ICommonStrings must be registered before this class is
        /// created or construction fails.
        /// </summary>
        public ICommonStrings CommonStrings = TinyIoCContainer.Current.Resolve<ICommonStrings>();

        public void Dismiss()
        {
            AlertDialog?.Dismiss();
        }

        public void Dispose()
        {
            AlertDialog?.Dispose();
            AlertDialog = null;

            DialogBuilder?.Dispose();
            DialogBuilder = null;
        }

        public void StartDialogInProgress(string inProgressText)
        {
            // Created lazily on first use and then reused; reshown if it was dismissed.
            if (AlertDialog == null)
            {
                AlertDialog = DialogBuilder.Show();
            }
            else if (!AlertDialog.IsShowing)
            {
                AlertDialog.Show();
            }
            
            AlertDialog.FindViewById<ImageView>(Resource.Id.displayIcon).Visibility = ViewStates.Gone;
            AlertDialog.FindViewById<LinearLayout>(Resource.Id.bottomToolbarProgressDialog).Visibility = ViewStates.Gone;

            var spinner = AlertDialog.FindViewById<Android.Webkit.WebView>(Resource.Id.spinner);

            // Hidden while the GIF client and page are set up, then shown once the load has been
            // started.
            spinner.Invisible();
            GifAnimationWebClient gifClient = new GifAnimationWebClient(spinner);
            spinner.SetWebViewClient(gifClient);

            var ins = Context.Resources.OpenRawResource(Resource.Drawable.Spinner);
            // The raw GIF resource is turned into an HTML string by the client and loaded with no
            // base URL.
            var data = gifClient.LoadHtmlWithImageFromStream(ins);
            spinner.LoadDataWithBaseURL(null, data, "text/html", "utf-8", null);
            spinner.Show();

            TextView displayText = AlertDialog.FindViewById<TextView>(Resource.Id.displayText);
            displayText.Text = inProgressText;
            displayText.SetTextColor(GetColor(Resource.Color.inProgressBlue));

            TextView dialogBottomRight = AlertDialog.FindViewById<TextView>(Resource.Id.dialogBottomToolbarRight);
            // The bottom buttons get their texts here but stay hidden in the in-progress state.
            dialogBottomRight.Text = CommonStrings.Manual;
            dialogBottomRight.Visibility = ViewStates.Gone;

            TextView dialogBottomLeft = AlertDialog.FindViewById<TextView>(Resource.Id.dialogBottomToolbarLeft);
            dialogBottomLeft.Text = CommonStrings.Cancel;
            dialogBottomLeft.Visibility = ViewStates.Gone;

            TextView dialogBottomCenter = AlertDialog.FindViewById<TextView>(Resource.Id.buttonDetails);
            dialogBottomCenter.Text = CommonStrings.CancelDetails;
            dialogBottomCenter.Visibility = ViewStates.Gone;
        }

        public async Task SetDialogSuccessfull(string successText, int displayLengthMillisec = 0)
        {
            if (AlertDialog == null)
            {
                AlertDialog = DialogBuilder.Show();
            }
            else if (!AlertDialog.IsShowing)
            {
                AlertDialog.Show();
            }

            AlertDialog.FindViewById<Android.Webkit.WebView>(Resource.Id.spinner).Visibility = ViewStates.Gone;

            ImageView imageView = AlertDialog.FindViewById<ImageView>(Resource.Id.displayIcon);
            imageView.SetImageResource(Resource.Drawable.checkmark_green_svg);
            imageView.Show();

            var displayText = AlertDialog.FindViewById<TextView>(Resource.Id.displayText);
            displayText.Text = successText;
            displayText.SetTextColor(GetColor(Resource.Color.successGreen));

            // A tap anywhere on the background closes the dialog; each call adds another handler
            // to the same view.
            AlertDialog.FindViewById<RelativeLayout>(Resource.Id.Background).Click += (sender, args) =>
            {
                AlertDialog.Dismiss();
            };

            // With zero or a negative length, the dialog stays until tapped or dismissed; with
            // 1500 it closes itself after about 1.5 seconds.
            if (displayLengthMillisec > 0)
            {
                await Task.Delay(displayLengthMillisec);
                AlertDialog.Dismiss();
            }
        }

        /// <summary>
        /// Resolves a color resource against the stored Context.
        /// </summary>
        public Color GetColor(int id) => new Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, id));
    }
}
