/*
 * EditText helpers for validation, currency and decimal input formatting, and turning text changes
 * into observables. Each validator re-runs on every TextChanged event. The variants that set Error
 * feed IsValid, while the popup variant shows its state with a popup window and an end drawable
 * instead.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;
using Android.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Mobile.Core.Interfaces;
using TinyIoC;

namespace Mobile.Core.Common.Droid.Utility.Extensions
{
    public static class EditTextExtensions
    {
        /// <summary>
        /// This is resolved once from TinyIoC on first use of the class, so ICommonStrings must be
        /// registered beforehand.
        /// </summary>
        public static ICommonStrings CommonStrings = TinyIoCContainer.Current.Resolve<ICommonStrings>();

        public static bool IsValid(this EditText editText)
        {
            // This reflects only the Error property, so it is meaningful only after a Validator
            // variant that sets Error has run.
            return editText.Error == null;
        }

        public static void Validator(this EditText editText, Func<string, bool> validator)
        {
            Action colorChanger = () =>
            {
                if (validator(editText.Text))
                {
                    editText.Error = null;
                    return;
                }
                // Empty text gets the empty-field message, and any other failing text gets the
                // generic validation message.
                editText.Error = editText.Text.IsEmpty() ? CommonStrings.ValidationEmpty : CommonStrings.ValidationError;
            };
            editText.TextChanged += (sender, e) => { colorChanger(); };

            // This runs once right away so that the initial text already shows its valid or
            // invalid state.
            colorChanger();
        }

        /// <summary>
        /// Here the Error property is left untouched, and nothing is checked until the first text
        /// change.
        /// </summary>
        public static void ValidatorWithCustomPopUpWindow(this EditText editText, Func<string, bool> validator)
        {
            var layout = View.Inflate(editText.Context, _Microsoft.Android.Resource.Designer.Resource.Layout.popup_edit_text_error, null);

            var textViewPopupMessage = layout.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.text_view_popup_message);

            // One popup is built per field and reused for every change. With Focusable set to
            // false, typing keeps going to the EditText while the popup is shown.
            var popUp = new PopupWindow(layout, WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent, true);
            popUp.Focusable = false;

            editText.TextChanged += (sender, args) =>
            {
                int[] location = new int[2];
                editText.GetLocationInWindow(location);

                if (validator(editText.Text))
                {
                    popUp.Dismiss();

                    editText.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                    return;
                }

                textViewPopupMessage.Text = editText.Text.IsEmpty() ? CommonStrings.ValidationEmpty : CommonStrings.ValidationError;
                // The popup is placed at the field's window position, raised by the field's height
                // so that it sits above the input.
                popUp.ShowAtLocation(editText, GravityFlags.Top | GravityFlags.End, location[0], location[1] - editText.Height);
                editText.SetCompoundDrawablesWithIntrinsicBounds(0, 0, _Microsoft.Android.Resource.Designer.Resource.Drawable.ic_edit_text_error, 0);
            };
        }

        public static void Validator(this EditText editText, Func<string, bool> validator, int errorResourceId, bool checkEmpty = false)
        {
            Action colorChanger = () =>
            {
                if (validator(editText.Text))
                {
                    editText.Error = null;
                    return;
                }
                // The empty-field message is used only when checkEmpty is true and the text is
                // empty. Otherwise the caller's string resource is shown.
                editText.Error = checkEmpty && editText.Text.IsEmpty() ? CommonStrings.ValidationEmpty : editText.Context.GetString(errorResourceId);
            };
            editText.TextChanged += (sender, e) => { colorChanger(); };

            colorChanger();
        }

        public static void Validator(this EditText editText, Action<EditText> validator)
        {
            editText.TextChanged += (sender, e) =>
            {
                validator(editText);
            };
            // The caller's action gets the EditText itself and must set or clear any error state
            // on its own.
            validator(editText);
        }

        public static void FormatAsCurrency(this EditText editText)
        {
            editText.FocusChange += (sender, e) =>
            {
                if (!e.HasFocus)
                {
                    // Text is rewritten only when ToDecimal yields a value. For example, "5"
                    // becomes "5.00" when focus leaves the field.
                    var currentValue = editText.Text.ToDecimal();
                    if (currentValue != null)
                        editText.Text = $"{currentValue:0.00}";
                }
            };

            // Input is limited to two decimal places and nine characters in total.
            editText.SetFilters(new IInputFilter[]
            {
                new InputFilterDecimalPlaceFilter(2),
                new InputFilterLengthFilter(9)
            });
        }

        public static void FormatAsCurrency(this EditText editText, CultureInfo cultureInfo, int maxLength = 9, int maxDecimalLength = 2)
        {
            editText.FocusChange += (sender, e) =>
            {
                if (!e.HasFocus && decimal.TryParse(editText.Text, NumberStyles.Any, cultureInfo, out decimal number))
                {
                    var filters = editText.GetFilters();
                    // The filters are cleared while the formatted text is set, because the group
                    // separators can make it longer or otherwise rejected. They are restored
                    // afterwards.
                    editText.SetFilters(new IInputFilter[0]);
                    // The N format adds group separators, so with en-US and 2 decimals, 1234.5
                    // becomes "1,234.50".
                    editText.Text = number.ToString($"N{maxDecimalLength}", cultureInfo);
                    editText.SetFilters(filters);
                }
            };

            editText.SetFilters(new IInputFilter[]
            {
                new InputFilterDecimalPlaceFilter(maxDecimalLength, cultureInfo),
                new InputFilterLengthFilter(maxLength)
            });
        }

        public static IObservable<EditText> GetAllEditingEventObservable(this EditText editText)
        {
            // Subscribing attaches a TextChanged handler and disposing the subscription detaches
            // it. Each change emits the EditText itself, not the event args.
            return Observable.FromEventPattern<Android.Text.TextChangedEventArgs>(
                   x => editText.TextChanged += x,
                   x => editText.TextChanged -= x)
                   .Select(x => editText);
        }

        public static EditTextDecimalFormatController FormatAsSimpleDecimal(this EditText editText, CultureInfo cultureInfo, int maxWholeDigits, int maxDecimalDigits)
        {
            // The controller is activated before being returned, so input formatting is live as
            // soon as the call completes.
            var controller = new EditTextDecimalFormatController(editText, maxWholeDigits, maxDecimalDigits, cultureInfo);
            controller.Activate();
            return controller;
        }
    }
}
