/*
 * Declares the dialog contract for alerts and prompts. Most methods return void and take
 * callbacks, either Action or Func<Task>, that are tied to the buttons. The
 * WithDestructiveActionAsync, WithMultipleActionsAsync and WithOkButtonAsync methods instead
 * return a Task that yields a result: a DialogResult, or a key of the caller's own type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities;

public interface IDialog
{
    void WithOkButton(string title, string message, Action okAction, string okButtonText = null);

    void WithOkButton(string title, string message, Func<Task> okAction, string okButtonText = null);

    /// <summary>
    /// The okAction and errorAction callbacks take no arguments, so only validateFunc receives the
    /// entered string.
    /// </summary>
    void WithNumbersInput(string title, string message, string inputHint, int inputMaxLength, Func<string, bool> validateFunc, Action okAction, Action errorAction, string okButtonText = null);

    void WithOkCancelButtons(string title, string message, Func<Task> okAction, Func<Task> cancelAction, string okButtonText = "OK", string cancelButtonText = "Cancel");

    void WithDestructiveAction(string title, string message, Func<Task> rightActionOnTap, Func<Task> leftActionOnTap, string rightButtonText, string leftButtonText = "Cancel");

    /// <summary>
    /// actions and actionTexts are parallel arrays; the text at each index goes with the action at
    /// the same index.
    /// </summary>
    void WithMultipleActions(string title, string message, Action[] actions, string[] actionTexts);

    void WithCancelOtherButtons(string title, string message, Func<Task> buttonAction, Func<Task> cancelAction, string buttonText, string cancelButtonText = "Cancel");

    Task<DialogResult> WithDestructiveActionAsync(string title, string message, string primaryActionText, string cancelButtonText);

    /// <summary>
    /// The dictionary maps each result value to its button text, and the returned Task yields a
    /// TResult key.
    /// </summary>
    Task<TResult> WithMultipleActionsAsync<TResult>(string title, string message, Dictionary<TResult, string> actions);

    void ActionSheetWithCancelOtherButtons(string title, List<Func<Task>> buttonActions, Func<Task> cancelAction, string[] actionTexts, string cancelButtonText = "Cancel");

    Task<DialogResult> WithOkButtonAsync(string title, string message, string okButtonText = null);
}
