/*
 * Prepares an AutoCompleteTextView for suggestions: it sets the dropdown background, attaches a
 * new suggestions adapter built on the item layout and returns that adapter for the caller to
 * fill.
 */
using Android.Content;
using Android.Widget;
using AndroidX.Core.Content;
using Android.Graphics.Drawables;
using Mobile.Core.Mvvm.Droid.Collections;
using Application = Android.App.Application;

namespace Veltenex.Mobile.Droid.Extensions;

public static class AutoCompleteTextExtensions
{
    public static DropdownItemsAdapter GetDropdownItemsAdapter(this AutoCompleteTextView textView)
    {
        var drawable = ContextCompat.GetDrawable(Application.Context, Resource.Drawable.dropdownBackground);
        textView.SetDropDownBackgroundDrawable(drawable);

        // Passing DismissDropDown lets the adapter close the dropdown itself; each call replaces
        // any previous adapter.
        var adapter = new DropdownItemsAdapter(textView.Context, Resource.Layout.item_suggested_value, textView.DismissDropDown);
        textView.Adapter = adapter;

        return adapter;
    }
}
