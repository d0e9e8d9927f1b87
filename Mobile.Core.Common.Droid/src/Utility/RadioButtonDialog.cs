/*
 * Shows a single-choice alert and reports the chosen index. The item listener updates the
 * selection in a captured local, and the OK handler reads it. The dialog cannot be closed by back
 * or outside taps, so it ends only through one of its buttons.
 */
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.RadioButtonDialog;

namespace Mobile.Core.Common.Droid.Utility;

/// <summary>
/// Android implementation of IRadioButtonDialog: a single-choice alert with OK and cancel. OK gives
/// the checked option, except that the untouched default counts only with
/// considerDefaultIndexAsResult; cancel gives an empty result.
/// </summary>
public class RadioButtonDialog : IRadioButtonDialog
{
    public Task<OptionalResult<int>> ShowRadioButtonDialog(string title, string okButtonText, string cancelButtonText, int defaultSelectedIndex = -1, bool considerDefaultIndexAsResult = false, params string[] options)
    {
        var tcs = new TaskCompletionSource<OptionalResult<int>>();
        var activity = Platform.CurrentActivity;
        if (activity is null)
        {
            tcs.SetResult(OptionalResult<int>.None);
            return tcs.Task;
        }

        // Starts at the default, so an untouched dialog reports the default.
        var checkedIndex = defaultSelectedIndex;
        var builder = new AlertDialog.Builder(activity);
        builder.SetTitle(title);
        builder.SetCancelable(false);
        builder.SetSingleChoiceItems(options, defaultSelectedIndex, (_, args) => checkedIndex = args.Which);
        builder.SetPositiveButton(okButtonText, (_, _) =>
        {
            // Example with default 2: OK without touching gives an empty result unless
            // considerDefaultIndexAsResult is set; choosing 3 gives 3. With default -1 and nothing
            // chosen, the result is empty.
            var isResult = checkedIndex >= 0 && (checkedIndex != defaultSelectedIndex || considerDefaultIndexAsResult);
            tcs.TrySetResult(isResult ? checkedIndex : OptionalResult<int>.None);
        });
        builder.SetNegativeButton(cancelButtonText, (_, _) => tcs.TrySetResult(OptionalResult<int>.None));

        activity.EnsureInvokeOnUIThread(() => builder.Show());
        return tcs.Task;
    }
}
