/*
 * Supplies the AlertDialog used by ProgressDialogFull: it applies the ProgressDialogFull style and
 * overrides Show to produce a title-less dialog whose content fills the whole window.
 */
using Android.Content;
using Android.Views;
using AlertDialog = Android.App.AlertDialog;

namespace Mobile.Core.Common.Droid
{
    public class ProgressDialogFullBuilder : AlertDialog.Builder
    {
        public ProgressDialogFullBuilder(Context context) : base(context, Resource.Style.ProgressDialogFull)
        {
        }

        public override AlertDialog Show()
        {
            var alert = Create();
            // Must come before the content is set, as Android requires window features to be
            // requested before content is added.
            alert.RequestWindowFeature((int)WindowFeatures.NoTitle);
            alert.Show();
            // The layout is set after Show, so any content given through the builder is replaced.
            alert.SetContentView(Resource.Layout.ProgressDialogFull);
            Window window = alert.Window;
            WindowManagerLayoutParams attributes = window.Attributes;
            // Both dimensions are stretched to MatchParent so the dialog covers the screen.
            attributes.Width = ViewGroup.LayoutParams.MatchParent;
            attributes.Height = ViewGroup.LayoutParams.MatchParent;
            window.Attributes = attributes;
            return alert;
        }
    }
}
