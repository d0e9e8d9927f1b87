/*
 * Presents date and time pickers and turns the user's choice into an awaitable OptionalResult.
 * Each method completes a TaskCompletionSource from the picker's set callback, or from the
 * picker's dismissal when it closes without a choice. A dismissal also follows a choice, so
 * TrySetResult keeps the first result. Without a current activity the result is empty at once.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using System.Globalization;
using AndroidX.Fragment.App;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Common.Droid.Views;
using Mobile.Core.Utilities;

namespace Mobile.Core.Common.Droid.Utility;

/// <summary>
/// Android implementation of IPickerDialog on the platform date and time pickers; dismissing a
/// picker without a choice gives an empty result.
/// </summary>
public class PickerDialog : IPickerDialog
{
    public Task<OptionalResult<DateTime>> DatePickerAsync(DateTime selectedDate, DateTime? minimumDate = null, DateTime? maximumDate = null)
    {
        var tcs = new TaskCompletionSource<OptionalResult<DateTime>>();
        if (Platform.CurrentActivity is not FragmentActivity activity)
        {
            tcs.SetResult(OptionalResult<DateTime>.None);
            return tcs.Task;
        }

        // The limits are applied separately: the minimum through SetMinDate, and the maximum in
        // OnCreateDialog.
        var fragment = new ResultDatePickerFragment
        {
            Arguments = DatePickerFragment.NewInstance(selectedDate).Arguments,
            MaxDate = maximumDate,
            OnDateSetAction = (date, _) => tcs.TrySetResult(date),
            Dismissed = () => tcs.TrySetResult(OptionalResult<DateTime>.None)
        };
        if (minimumDate.HasValue)
            fragment.SetMinDate(minimumDate.Value);

        // Showing a fragment has to happen on the UI thread.
        activity.EnsureInvokeOnUIThread(() => fragment.Show(activity.SupportFragmentManager, nameof(DatePickerFragment)));
        return tcs.Task;
    }

    /// <summary>
    /// Keeps the date of selectedTime and takes the chosen hour and minute.
    /// </summary>
    public Task<OptionalResult<DateTime>> TimePickerAsync(DateTime selectedTime)
    {
        var tcs = new TaskCompletionSource<OptionalResult<DateTime>>();
        var activity = Platform.CurrentActivity;
        if (activity is null)
        {
            tcs.SetResult(OptionalResult<DateTime>.None);
            return tcs.Task;
        }

        activity.EnsureInvokeOnUIThread(() =>
        {
            // Example: a selectedTime at 08:15 and a choice of 14:30 give the same date at 14:30,
            // with seconds dropped. The dialog uses a 24-hour clock when the current culture's
            // short time pattern contains H.
            var dialog = new TimePickerDialog(activity, (_, e) => tcs.TrySetResult(selectedTime.Date.AddHours(e.HourOfDay).AddMinutes(e.Minute)),
                selectedTime.Hour, selectedTime.Minute, CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains('H'));
            // Also raised after a choice; the result is already set by then, so this changes
            // nothing.
            dialog.DismissEvent += (_, _) => tcs.TrySetResult(OptionalResult<DateTime>.None);
            dialog.Show();
        });
        return tcs.Task;
    }

    /// <summary>
    /// DatePickerFragment that also applies a maximum date and reports its dismissal, which comes
    /// after OnDateSet when a date was chosen.
    /// </summary>
    private class ResultDatePickerFragment : DatePickerFragment
    {
        public DateTime? MaxDate { get; set; }
        public Action Dismissed { get; set; }

        public override Android.App.Dialog OnCreateDialog(Bundle savedState)
        {
            var dialog = (DatePickerDialog)base.OnCreateDialog(savedState);
            // The limit is the last tick of the maximum day, so that whole day stays selectable.
            // DateTimeOffset takes its offset from the value's Kind, which is local for an
            // unspecified value.
            if (MaxDate.HasValue)
                dialog.DatePicker.MaxDate = new DateTimeOffset(MaxDate.Value.Date.AddDays(1).AddTicks(-1)).ToUnixTimeMilliseconds();
            return dialog;
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            Dismissed?.Invoke();
        }
    }
}
