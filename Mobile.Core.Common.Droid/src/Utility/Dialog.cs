/*
 * Shows Android alert dialogs behind the IDialog interface. Most methods take
 * Platform.CurrentActivity, log an error and stop when there is none, build a dialog through
 * GetDialogBuilder, wire button or item callbacks, and pass Show to EnsureInvokeOnUIThread. The
 * void variants run the caller's actions from click handlers. The Async variants instead complete
 * a TaskCompletionSource from a handler and await it, so the caller resumes only after a tap. The
 * destructive variants use the theme id given to the constructor, and CommonStrings supplies the
 * default OK and Cancel labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Interfaces;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Utility;

public class Dialog(ILogger logger, int destructiveThemeId) : IDialog
{
    /// <summary>
    /// The theme that will be used when displaying alert dialogs for destructive actions
    /// </summary>
    
    readonly int destructiveThemeId = destructiveThemeId;
    readonly ILogger logger = logger;
    
    /// <summary>
    /// Resolved from the TinyIoC container while the Dialog is being constructed, so ICommonStrings
    /// must be registered before any instance is created; it supplies the fallback OK and Cancel
    /// labels.
    /// </summary>
    public ICommonStrings CommonStrings = TinyIoCContainer.Current.Resolve<ICommonStrings>();

    /// <summary>
    /// Shows a dialog with a single numeric EditText; on OK the entered text goes to validateFunc,
    /// and then okAction or errorAction runs. The positive button closes the dialog in both cases,
    /// so errorAction cannot keep the user inside this dialog.
    /// </summary>
    public void WithNumbersInput(string title, string message, string inputHint, int inputMaxLength, Func<string, bool> validateFunc, Action okAction, Action errorAction, string okButtonText = null)
    {
        var okButtonString = okButtonText.IsEmpty() ? CommonStrings.CommonOk : okButtonText;

        var topActivity = Platform.CurrentActivity;
        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithOkButton no top activity");
            return;
        }

        var alertDialog = GetDialogBuilder(topActivity);
        alertDialog.SetTitle(title);
        
        // Created before CreateDialogLayout runs, because that local function captures input and
        // adds it to the layout.
        EditText input = new(topActivity.BaseContext);
        input.Hint = inputHint;
        // Caps the text at inputMaxLength characters; with 4, for example, a fifth typed digit is
        // rejected. ClassNumber below requests the numeric keyboard.
        input.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(inputMaxLength) });
        input.InputType = Android.Text.InputTypes.ClassNumber;

        var container = CreateDialogLayout();
        alertDialog.SetView(container);
        alertDialog.SetMessage(message.StripSlashesLineBreak());
        // Not cancelable, so back presses and outside taps do not close it; a button is the only
        // way out.
        alertDialog.SetCancelable(false);
        alertDialog.SetPositiveButton(okButtonString, (senderAlert, args) =>
        {
            // input.Text is read at tap time, so validateFunc sees whatever the user last typed.
            if (validateFunc(input.Text))
            {
                okAction();
                return;
            }

            errorAction();
        });
        topActivity.EnsureInvokeOnUIThread(() =>
        {
            alertDialog.Show();
        });

        // Wraps the input in a LinearLayout padded by PxToDp(48) on the left and right and not at
        // all on top or bottom; the field matches the layout's width.
        LinearLayout CreateDialogLayout()
        {
            var padding = (int)alertDialog.Context.PxToDp(48);
            var layout = new LinearLayout(alertDialog.Context);
            layout.SetPadding(padding, 0, padding, 0);
            layout.AddView(input, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            return layout;
        }
    }
    
    
    public void WithOkButton(string title, string message, Action okAction, string okButtonText = null)
    {
        var okButtonString = okButtonText.IsEmpty() ? CommonStrings.CommonOk : okButtonText;

        var topActivity = Platform.CurrentActivity;
        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithOkButton no top activity");
            return;
        }

        var alertDialog = GetDialogBuilder(topActivity);
        alertDialog.SetTitle(title);
        alertDialog.SetMessage(message.StripSlashesLineBreak());
        alertDialog.SetCancelable(false);
        alertDialog.SetPositiveButton(okButtonString, (senderAlert, args) =>
        {
            okAction();
        });
        topActivity.EnsureInvokeOnUIThread(() =>
        {
            alertDialog.Show();
        });
    }

    /// <summary>
    /// Same as the Action overload, but the task returned by okAction is not awaited; the click
    /// handler returns once the action reaches its first incomplete await.
    /// </summary>
    public void WithOkButton(string title, string message, Func<Task> okAction, string okButtonText = null)
    {
        var okButtonString = okButtonText.IsEmpty() ? CommonStrings.CommonOk : okButtonText;
        
        var topActivity = Platform.CurrentActivity;
        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithOkButton no top activity");
            return;
        }

        var alertDialog = GetDialogBuilder(topActivity);
        alertDialog.SetTitle(title);
        alertDialog.SetMessage(message.StripSlashesLineBreak());
        alertDialog.SetCancelable(false);
        alertDialog.SetPositiveButton(okButtonString, (senderAlert, args) =>
        {
            okAction();
        });
        topActivity.EnsureInvokeOnUIThread(() =>
        {
            alertDialog.Show();
        });
    }
    /// <summary>
    /// Completes with Ok when the button is tapped, or with Negative when there is no activity.
    /// Unlike the other variants, the default button label is the literal "OK" rather than the
    /// localized string.
    /// </summary>
    public async Task<DialogResult> WithOkButtonAsync(string title, string message, string okButtonText = null)
    {
        // Completed either immediately below when there is no activity, or later by the button
        // handler.
        var tcs = new TaskCompletionSource<DialogResult>();

        var okButtonString = okButtonText.IsEmpty() ? "OK" : okButtonText;
        
        var topActivity = Platform.CurrentActivity;
        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithOkButton no top activity");
            tcs.SetResult(DialogResult.Negative);
            return await tcs.Task;
        }

        var alertDialog = GetDialogBuilder(topActivity);
        alertDialog.SetTitle(title);
        alertDialog.SetMessage(message.StripSlashesLineBreak());
        alertDialog.SetCancelable(false);
        alertDialog.SetPositiveButton(okButtonString, (senderAlert, args) =>
        {
            // SetResult throws if called twice; the dialog is dismissed on the tap and cannot be
            // cancelled, so this handler runs at most once.
            tcs.SetResult(DialogResult.Ok);
        });
        topActivity.EnsureInvokeOnUIThread(() =>
        {
            alertDialog.Show();
        });
        // Resumes only when the button is tapped, which is the only way the dialog closes.
        return await tcs.Task;
    }

    /// <summary>
    /// Both labels are used as given, with no localized fallback; each handler invokes its
    /// Func&lt;Task&gt; without awaiting the returned task.
    /// </summary>
    public void WithOkCancelButtons(string title, string message, Func<Task> okAction, Func<Task> cancelAction, string okButtonText, string cancelButtonText)
    {
        var topActivity = Platform.CurrentActivity;
        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithOkCancelButtons no top activity");
            return;
        }

        var alertDialog = GetDialogBuilder(topActivity);
        alertDialog.SetTitle(title);
        alertDialog.SetMessage(message.StripSlashesLineBreak());
        alertDialog.SetCancelable(false);
        alertDialog.SetPositiveButton(okButtonText, (senderAlert, args) =>
        {
            okAction.Invoke();
        });
        alertDialog.SetNegativeButton(cancelButtonText, (senderAlert, args) =>
        {
            cancelAction.Invoke();
        });
        topActivity.EnsureInvokeOnUIThread(() =>
        {
            alertDialog.Show();
        });
    }

    public void WithDestructiveAction(string title, string message, Func<Task> primaryAction, Func<Task> cancelAction, string primaryActionText, string cancelButtonText = "")
    {
        // A null or empty cancel label falls back to CommonStrings.Cancel; the primary label has
        // no fallback.
        cancelButtonText = string.IsNullOrEmpty(cancelButtonText) ? CommonStrings.Cancel : cancelButtonText;
        var topActivity = Platform.CurrentActivity;
        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithDestructiveAction no top activity");
            return;
        }
        // Uses the destructive theme passed to the constructor instead of the context's default
        // theme.
        var alertDialog = GetDialogBuilder(topActivity, destructiveThemeId);
        alertDialog.SetTitle(title);
        alertDialog.SetMessage(message.StripSlashesLineBreak());
        alertDialog.SetCancelable(false);
        alertDialog.SetPositiveButton(primaryActionText, (senderAlert, args) =>
        {
            // Either action may be null; the null-conditional call then leaves only the dialog's
            // own dismissal.
            primaryAction?.Invoke();
        });
        alertDialog.SetNegativeButton(cancelButtonText, (senderAlert, args) =>
        {
            cancelAction?.Invoke();
        });
        topActivity.EnsureInvokeOnUIThread(() =>
        {
            alertDialog.Show();
        });
    }

    /// <summary>
    /// Resolves to Ok or Negative. With no activity it returns default(DialogResult), not Negative
    /// as WithOkButtonAsync does.
    /// </summary>
    public async Task<DialogResult> WithDestructiveActionAsync(string title, string message, string primaryActionText, string cancelButtonText)
    {
        var tcs = new TaskCompletionSource<DialogResult>();
        var topActivity = Platform.CurrentActivity;
        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithDestructiveAction no top activity");
            return await Task.FromResult(default(DialogResult));
        }
        var alertDialog = GetDialogBuilder(topActivity, destructiveThemeId);
        alertDialog.SetTitle(title);
        alertDialog.SetMessage(message.StripSlashesLineBreak());
        alertDialog.SetCancelable(false);
        alertDialog.SetPositiveButton(primaryActionText, (senderAlert, args) =>
        {            
            // Positive maps to Ok and negative to Negative; once the dialog is shown, no other
            // value is produced.
            tcs.SetResult(DialogResult.Ok);
        });
        alertDialog.SetNegativeButton(cancelButtonText, (senderAlert, args) =>
        {
            tcs.SetResult(DialogResult.Negative);
        });
        topActivity.EnsureInvokeOnUIThread(() =>
        {
            alertDialog.Show();
        });
        return await tcs.Task;
    }

    /// <summary>
    /// Lists actionTexts as tappable items. A tap on item i runs actions[i], so the arrays must be
    /// index-aligned and actions at least as long as actionTexts. Null entries do nothing.
    /// </summary>
    public void WithMultipleActions(string title, string message, Action[] actions, string[] actionTexts)
    {
        var topActivity = Platform.CurrentActivity;
        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithMultipleActions no top activity");
            return;
        }

        var alertDialog = GetDialogBuilder(topActivity);
        // message is used only as the title when title is null; it is never set as the dialog
        // message.
        alertDialog.SetTitle(title ?? message);
        // Cancelable, unlike the button dialogs; back or an outside tap closes it and no action
        // runs.
        alertDialog.SetCancelable(true);
        alertDialog.SetItems(actionTexts, (obj, args) =>
        {
            var action = actions[args.Which];
            action?.Invoke();
        });
        topActivity.EnsureInvokeOnUIThread(() =>
        {
            alertDialog.Show();
        });
    }
    
    /// <summary>
    /// Dictionary values are the item labels, and the key of the tapped item is the result.
    /// Dismissing this cancelable dialog without a choice sets no result, so the returned task
    /// stays pending.
    /// </summary>
    public async Task<TResult> WithMultipleActionsAsync<TResult>(string title, string message, Dictionary<TResult, string> actions)
    {
        var tcs = new TaskCompletionSource<TResult>();
        var topActivity = Platform.CurrentActivity;

        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithMultipleActions no top activity");
            // With no activity the task completes with default(TResult), for example null for
            // reference types or 0 for int.
            tcs.TrySetResult(default);
            return await tcs.Task;
        }

        var alertDialog = GetDialogBuilder(topActivity);
        alertDialog.SetTitle(title ?? message);
        alertDialog.SetCancelable(true);
        alertDialog.SetItems(actions.Values.ToArray(), (obj, args) =>
        {
            // Maps the tapped index back to a key by position, since Values and the dictionary's
            // enumeration share one order. With {A: "Save", B: "Delete"}, tapping "Delete" gives
            // Which 1, which yields B.
            tcs.TrySetResult(actions.ElementAt(args.Which).Key);
        });
        
        topActivity.EnsureInvokeOnUIThread(() => { alertDialog.Show(); });
        return await tcs.Task;
    }
    
    /// <summary>
    /// Protected and virtual so a subclass can supply its own builder; a null theme uses the
    /// constructor that relies on the context's theme.
    /// </summary>
    protected virtual AlertDialog.Builder GetDialogBuilder(Context context, int? themeResId = null) => themeResId != null
        ? new AlertDialog.Builder(context, themeResId.Value)
        : new AlertDialog.Builder(context);
    
    /// <summary>
    /// Shows actionTexts as items with a Cancel button; tapping item i invokes buttonActions[i]
    /// without awaiting it. The builder is created directly, so overrides of GetDialogBuilder do
    /// not affect this sheet, and Show runs on the calling thread.
    /// </summary>
    public void ActionSheetWithCancelOtherButtons(string title, List<Func<Task>> buttonActions, Func<Task> cancelAction, string[] actionTexts, string cancelButtonText = "")
    {
        cancelButtonText = string.IsNullOrEmpty(cancelButtonText) ? CommonStrings.Cancel : cancelButtonText;
        var topActivity = Platform.CurrentActivity;
        if (topActivity is null)
        {
            logger.Error("AndroidDialog.WithOkCancelButtons no top activity");
            return;
        }

        var alertDialog = new AlertDialog.Builder(topActivity);
        alertDialog.SetTitle(title);
        alertDialog.SetCancelable(true);
        alertDialog.SetItems(actionTexts, (obj, args) =>
        {
            buttonActions[args.Which]?.Invoke();
        });
        // The empty handler still adds the button; tapping it only closes the dialog.
        alertDialog.SetNegativeButton(cancelButtonText, (senderAlert, args) =>
        {
            // nothing 
        });
        alertDialog.Show();
    }
    
    /// <summary>
    /// Forwards to WithOkCancelButtons, with buttonAction on the positive button.
    /// </summary>
    public void WithCancelOtherButtons(string title, string message, Func<Task> buttonAction, Func<Task> cancelAction, string buttonText, string cancelButtonText)
    {
        WithOkCancelButtons(title, message, buttonAction, cancelAction, buttonText, cancelButtonText);
    }
}
