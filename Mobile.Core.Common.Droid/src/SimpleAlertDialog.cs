/*
 * Wraps an AppCompat alert dialog with a title, message, optional icon and up to three buttons.
 * Every button click is routed through one handler that re-raises it as EventDialog, so
 * subscribers tell buttons apart by the Which value of the event arguments.
 */
using System;
using Android.Content;
using AndroidX.AppCompat.App;
using Android.Widget;

namespace Mobile.Core.Common.Droid
{
    public class SimpleAlertDialog
    {
        AlertDialog.Builder alertDialogBuilder;
        AlertDialog alertDialog;

        /// <summary>
        /// Starts with an empty delegate so it is never null even with no subscribers.
        /// </summary>
        public event EventHandler<DialogClickEventArgs> EventDialog = delegate {};

        /// <summary>
        /// Pass null for icon to show no icon; button2 and button3 are added only when not null.
        /// </summary>
        public SimpleAlertDialog(Context context, string title, string message, string button1, string button2 = null, string button3 = null, int? icon = 17301543)
        {
            alertDialogBuilder = new AlertDialog.Builder(context);
            alertDialogBuilder.SetTitle(title);

            if (icon.HasValue)
            {
                alertDialogBuilder.SetIcon(icon.Value);
            }

           
            alertDialogBuilder.SetMessage(message);

            alertDialogBuilder.SetPositiveButton(button1, EventDialogClick);

            if (button2 != null)
            {
                alertDialogBuilder.SetNegativeButton(button2, EventDialogClick);
            }

            if (button3 != null)
            {
                alertDialogBuilder.SetNeutralButton(button3, EventDialogClick);
            }
        }

        public void Show(bool cancelable = true)
        {          
            // Each call builds a new dialog from the same builder; cancelable controls whether
            // back or an outside touch can close it.
            alertDialog = alertDialogBuilder.Show();  
            alertDialog.SetCancelable(cancelable);  
        }
  
        public void Dismiss()
        {
            // Does nothing if Show was never called.
            alertDialog?.Dismiss();
        }

        private void EventDialogClick(object sender, DialogClickEventArgs e)
        {
            // The sender passed on is this wrapper, not the Android dialog.
            EventDialog?.Invoke(this, e);
        }
    }  
}
