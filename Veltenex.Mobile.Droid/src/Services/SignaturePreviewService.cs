/*
 * Decodes the signature bytes into a bitmap and shows it in an image view inside an alert dialog.
 * The dialog's only button, labelled with the shared OK text, just dismisses it.
 */
using Android.Graphics;
using Android.Widget;
using AndroidX.AppCompat.App;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Interfaces;
using Veltenex.Mobile.Core.ViewModels.Order.Signatures;

namespace Veltenex.Mobile.Droid.Services;

/// <summary>
/// Shows a captured signature full size in a dialog, titled with its author and description.
/// </summary>
public class SignaturePreviewService(ICommonStrings commonStrings) : ISignaturePreviewService
{
    public void PreviewSignature(string author, string description, byte[] image)
    {
        // The dialog is built on whichever activity is in front, so the preview appears over the
        // screen the user is on.
        var activity = Platform.CurrentActivity;
        var imageView = new ImageView(activity);
        imageView.SetImageBitmap(BitmapFactory.DecodeByteArray(image, 0, image.Length));

        new AlertDialog.Builder(activity)
            .SetTitle(author)
            .SetMessage(description)
            .SetView(imageView)
            .SetPositiveButton(commonStrings.CommonOk, (sender, args) => { })
            .Show();
    }
}
