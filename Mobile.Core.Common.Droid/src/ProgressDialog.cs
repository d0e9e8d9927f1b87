/*
 * Builds a non-cancelable dialog from the ProgressDialog layout with an optional title and a
 * message, each followed by "...". Both constructors only prepare a builder; Show creates the
 * visible dialog, Dismiss hides it and Dispose releases both objects.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Mobile.Core.Common.Droid
{
    public class ProgressDialog : IDisposable
    {
        AlertDialog AlertDialog { get; set; }

        AlertDialog.Builder DialogBuilder { get; set; }

        /// <summary>
        /// False before Show has been called and after Dispose.
        /// </summary>
        public bool IsShowing => AlertDialog?.IsShowing ?? false;

        public ProgressDialog(Context context, int messageResourceId, int? titleResourceId = null)
        {
            View dialogView = LayoutInflater.FromContext(context).Inflate(Resource.Layout.ProgressDialog, null);
            TextView titleTextView = dialogView.FindViewById<TextView>(Resource.Id.title);
            // The title view is shown only when a non-zero resource id is given, and that same
            // test guards the text.
            titleTextView.Visible(titleResourceId.HasValue && titleResourceId.Value != 0);

            if (titleResourceId.HasValue && titleResourceId.Value != 0)
            {
                titleTextView.Text = context.GetString(titleResourceId.Value) + "...";
            }

            TextView messageTextView = dialogView.FindViewById<TextView>(Resource.Id.message);
            messageTextView.Text = context.GetString(messageResourceId) + "...";

            DialogBuilder = new AlertDialog.Builder(context);
            DialogBuilder.SetView(dialogView);
            // Not cancelable, so back or an outside touch cannot close it; only Dismiss can.
            DialogBuilder.SetCancelable(false);
        }

        public ProgressDialog(Context context, string msg, string title = null)
        {
            View dialogView = LayoutInflater.FromContext(context).Inflate(Resource.Layout.ProgressDialog, null);
            TextView titleTextView = dialogView.FindViewById<TextView>(Resource.Id.title);
            // Title visibility follows the IsEmpty extension on the title string.
            titleTextView.Visible(!title.IsEmpty());

            if (!title.IsEmpty())
            {
                titleTextView.Text = title + "...";
            }

            TextView messageTextView = dialogView.FindViewById<TextView>(Resource.Id.message);
            messageTextView.Text = msg + "...";

            DialogBuilder = new AlertDialog.Builder(context);
            DialogBuilder.SetView(dialogView);
            DialogBuilder.SetCancelable(false);
        }

        public void Show()
        {
            // Each call creates a new dialog and replaces the stored reference, so a second Show
            // leaves the first dialog outside Dismiss's reach. Show after Dispose throws because
            // the builder is null.
            AlertDialog = DialogBuilder.Show();
        }

        public void Dismiss()
        {
            // Does nothing if Show was never called.
            AlertDialog?.Dismiss();
        }

        public void Dispose()
        {
            AlertDialog?.Dispose();
            AlertDialog = null;

            DialogBuilder?.Dispose();
            DialogBuilder = null;
        }
    }
}
