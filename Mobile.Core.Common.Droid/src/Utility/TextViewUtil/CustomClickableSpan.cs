/*
 * Clickable text span that passes clicks to a stored action; with the parameterless constructor
 * the action is null and clicks do nothing.
 */
using System;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

namespace Mobile.Core.Common.Droid.Utility.TextViewUtil;

public class CustomClickableSpan : ClickableSpan
{
    private readonly Action<View> clickAction;

    public CustomClickableSpan()
    {
    }

    public CustomClickableSpan(Action<View> clickAction)
    {
        this.clickAction = clickAction;
    }

    public override void OnClick(View widget)
    {
        clickAction?.Invoke(widget);
    }
}
