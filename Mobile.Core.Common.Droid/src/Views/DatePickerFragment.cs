/*
 * Shows an Android date picker dialog whose starting date, date format, button labels and optional
 * delete button come from the argument bundle that NewInstance builds. OnCreate reads that bundle
 * and builds the DatePickerDialog, and OnCreateDialog returns it; SetMinDate only takes effect
 * when called before OnCreate. A picked date or a delete tap goes to OnDateSetAction or
 * OnDeleteAction when one is set, and otherwise to the hosting activity cast to IDatePicker.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using Mobile.Core.Interfaces;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Views
{
    public class DatePickerFragment : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Bundle keys: NewInstance writes them and OnCreate reads them back.
        /// </summary>
        private static readonly string TIME = "TIME";
        private static readonly string DATEFORMAT = "DATEFORMAT";
        private static readonly string SHOWDELETE = "SHOWDELETE";
        private static readonly string CANCELTEXT = "CANCELTEXT";
        private static readonly string OKTEXT = "OKTEXT";

        private DatePickerDialog PickerDialog;
        private DateTime? MinDate;
        private string DateFormat;
        public Action<DateTime, string> OnDateSetAction { set; get; }
        public Action OnDeleteAction { set; get; }
        public ICommonStrings CommonStrings = TinyIoCContainer.Current.Resolve<ICommonStrings>();

        /// <summary>
        /// Packs the arguments into a Bundle so they come back in OnCreate; the date travels only
        /// as its Ticks count, so its Kind is not kept.
        /// </summary>
        public static DatePickerFragment NewInstance(DateTime date, string dateFormat = null, bool showDelete = false, string cancelButtonText = "CANCEL", string okButtonText = "OK")
        {
            var bundle = new Bundle();
            bundle.PutLong(TIME, date.Ticks);
            bundle.PutString(DATEFORMAT, dateFormat);
            bundle.PutBoolean(SHOWDELETE, showDelete);
            bundle.PutString(CANCELTEXT, cancelButtonText);
            bundle.PutString(OKTEXT, okButtonText);
            return new DatePickerFragment() { Arguments = bundle };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // With no arguments the picker opens on the current local date.
            var ticks = Arguments?.GetLong(TIME) ?? DateTime.Now.Ticks;
            var date = new DateTime(ticks);
            var showDelete = Arguments?.GetBoolean(SHOWDELETE);
            DateFormat = Arguments?.GetString(DATEFORMAT);
            var cancelButtonText = Arguments?.GetString(CANCELTEXT, "CANCEL");
            var okButtonText = Arguments?.GetString(OKTEXT, "OK");
            // Android's DatePickerDialog counts months from zero, so March (3) is passed as 2;
            // this fragment receives the picked date through OnDateSet.
            PickerDialog = new DatePickerDialog(Activity, this, date.Year, date.Month - 1, date.Day);
            // Passing the dialog as the click listener keeps its own cancel and OK handling and
            // changes only the labels.
            PickerDialog.SetButton((int)DialogButtonType.Negative, cancelButtonText, PickerDialog);
            PickerDialog.SetButton((int)DialogButtonType.Positive, okButtonText, PickerDialog);
            if (showDelete.Value)
                PickerDialog.SetButton3(CommonStrings.DeleteDatePicker, OnDelete);

            // MinDate is read only here, so SetMinDate must run before OnCreate; the value is
            // converted to local time and then to Unix milliseconds, the unit DatePicker.MinDate
            // uses.
            if (MinDate.HasValue)
                PickerDialog.DatePicker.MinDate = new DateTimeOffset(MinDate.Value.ToLocalTime()).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Returns the dialog built in OnCreate, which the fragment lifecycle runs before
        /// OnCreateDialog.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedState)
        {
            return PickerDialog;
        }

        public void SetMinDate(DateTime date)
        {
            MinDate = date;
        }

        private void OnDelete(object sender, DialogClickEventArgs e)
        {
            // An assigned callback takes precedence; the activity fallback is used only when none
            // is set.
            if (OnDeleteAction != null)
            {
                OnDeleteAction();
                return;
            }
            (Activity as IDatePicker).DeleteOnDatePicker();
        }

        public void OnDateSet(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Undoes the zero-based month, so monthOfYear 0 becomes January; the time is local
            // midnight.
            var dateTime = new DateTime(year, monthOfYear + 1, dayOfMonth, 0, 0, 0, DateTimeKind.Local);
            if (OnDateSetAction != null)
            {
                OnDateSetAction(dateTime, DateFormat);
                return;
            }
            (Activity as IDatePicker).UpdateDateDisplay(dateTime, DateFormat);
        }
    }
}
