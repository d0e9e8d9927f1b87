// Stand-in for Android: Android.Widget, only the members the app calls. Widgets keep their state
// and raise their events; adapter views build a view for every item when the adapter is set or
// notified (there is no scrolling).
namespace Android.Widget;

using Bitmap = global::Android.Graphics.Bitmap;
using BitmapDrawable = global::Android.Graphics.Drawables.BitmapDrawable;
using BreakStrategy = global::Android.Text.BreakStrategy;
using Color = global::Android.Graphics.Color;
using ColorStateList = global::Android.Content.Res.ColorStateList;
using Context = global::Android.Content.Context;
using Drawable = global::Android.Graphics.Drawables.Drawable;
using GravityFlags = global::Android.Views.GravityFlags;
using IAttributeSet = global::Android.Util.IAttributeSet;
using ICharSequence = global::Java.Lang.ICharSequence;
using IEditable = global::Android.Text.IEditable;
using IInputFilter = global::Android.Text.IInputFilter;
using IKeyListener = global::Android.Text.Method.IKeyListener;
using IMovementMethod = global::Android.Text.Method.IMovementMethod;
using ImeAction = global::Android.Views.InputMethods.ImeAction;
using InputTypes = global::Android.Text.InputTypes;
using ITextWatcher = global::Android.Text.ITextWatcher;
using JniHandleOwnership = global::Android.Runtime.JniHandleOwnership;
using KeyEvent = global::Android.Views.KeyEvent;
using Layout = global::Android.Text.Layout;
using LayoutInflater = global::Android.Views.LayoutInflater;
using MainQueue = global::Android.OS.MainQueue;
using Object = global::Java.Lang.Object;
using PaintFlags = global::Android.Graphics.PaintFlags;
using SoftInput = global::Android.Views.SoftInput;
using SpannableStringBuilder = global::Android.Text.SpannableStringBuilder;
using TextPaint = global::Android.Text.TextPaint;
using TextUtils = global::Android.Text.TextUtils;
using Typeface = global::Android.Graphics.Typeface;
using View = global::Android.Views.View;
using ViewGroup = global::Android.Views.ViewGroup;

public class TextView : View
{
    string text = "";
    ICharSequence formatted;
    readonly List<ITextWatcher> watchers = new();
    IInputFilter[] filters = Array.Empty<IInputFilter>();
    IOnEditorActionListener editorActionListener;

    public TextView(Context context) : base(context) { }
    /// <summary>
    /// The attribute set and style arguments are ignored in this stub, so no text, hint, input type
    /// or other value from a layout's XML reaches the view, unlike Android, which reads them from
    /// the attributes and style.
    /// </summary>
    public TextView(Context context, IAttributeSet attrs) : base(context) { }
    public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
    public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }
    protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    public event EventHandler<global::Android.Text.TextChangedEventArgs> BeforeTextChanged;
    public event EventHandler<global::Android.Text.TextChangedEventArgs> TextChanged;
    public event EventHandler<global::Android.Text.AfterTextChangedEventArgs> AfterTextChanged;
    public event EventHandler<EditorActionEventArgs> EditorAction;

    public virtual string Text { get => text; set => SetText(value, BufferType.Normal); }
    public virtual ICharSequence TextFormatted { get => formatted ?? new global::Java.Lang.String(text); set => SetText(value, BufferType.Normal); }
    public virtual string Hint { get; set; }
    public virtual string Error { get; set; }
    public virtual ImeAction ImeOptions { get; set; }
    InputTypes inputType = InputTypes.ClassText;
    /// <summary>As on Android, a number class also installs the default digits key listener (this stand-in's en-US digits), replacing the one set before.</summary>
    public virtual InputTypes InputType
    {
        get => inputType;
        set
        {
            inputType = value;
            if (((int)value & 0xF) == (int)InputTypes.ClassNumber)
                KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance("0123456789" + (value.HasFlag(InputTypes.NumberFlagSigned) ? "-+" : "") + (value.HasFlag(InputTypes.NumberFlagDecimal) ? "." : ""));
        }
    }
    public virtual IKeyListener KeyListener { get; set; }
    public virtual IMovementMethod MovementMethod { get; set; }
    /// <summary>With LinkMovementMethod, a tap on the text lands on its (first) link, whose span takes the click.</summary>
    public override bool PerformClick()
    {
        if (MovementMethod is global::Android.Text.Method.LinkMovementMethod && formatted is global::Android.Text.SpannableStringBuilder spanned
            && spanned.GetSpans<global::Android.Text.Style.ClickableSpan>().FirstOrDefault() is { } link) { link.OnClick(this); return true; }
        return base.PerformClick();
    }
    public virtual GravityFlags Gravity { get; set; }
    public virtual float TextSize { get; set; } = 14;
    public virtual Typeface Typeface { get; set; } = Typeface.Default;
    public virtual PaintFlags PaintFlags { get; set; }
    public virtual TextUtils.TruncateAt Ellipsize { get; set; }
    public virtual BreakStrategy BreakStrategy { get; set; }
    public virtual int MaxLines { get; private set; } = int.MaxValue;
    /// <summary>
    /// LineHeight is a fixed number here that does not follow TextSize, Typeface or SetLineSpacing,
    /// unlike Android, where it comes from the font metrics times the spacing multiplier plus the
    /// extra.
    /// </summary>
    public virtual int LineHeight { get; set; } = 17;
    public virtual float LineSpacingExtra { get; private set; }
    public virtual float LineSpacingMultiplier { get; private set; } = 1;
    public virtual int CurrentTextColor { get; private set; } = unchecked((int)0xFF000000);
    public virtual TextPaint Paint { get; } = new TextPaint();
    /// <summary>
    /// Each read builds a new StaticLayout from the current text and Width in this stub, unlike
    /// Android, which returns the layout from its last measure pass and null before the view has
    /// been laid out.
    /// </summary>
    public virtual Layout Layout => new global::Android.Text.StaticLayout(text, Paint, Width, Layout.Alignment.AlignNormal, 1, 0, false);
    public virtual int LineCount => Layout.LineCount;
    /// <summary>
    /// Only the selection end is kept in this stub, so SelectionStart always equals SelectionEnd
    /// and a range set by SetSelection(start, stop) collapses to stop, unlike Android, which keeps
    /// both ends.
    /// </summary>
    public virtual int SelectionStart => SelectionEnd;
    public virtual int SelectionEnd { get; private set; }
    public IInputFilter[] GetFilters() => filters;

    public virtual void SetText(string value, BufferType type) => Replace(value ?? "", null, true);
    public virtual void SetText(ICharSequence value, BufferType type) => Replace(value?.ToString() ?? "", value, true);
    public virtual void SetText(int resid) => Text = Resources.GetString(resid);
    public virtual void SetText(int resid, BufferType type) => Text = Resources.GetString(resid);
    /// <summary>Inserts at the end, as typing does: the input filters see the current text as dest.</summary>
    public virtual void Append(string value) => Edit(text.Length, text.Length, value);

    /// <summary>Replaces text[start, end) with typed text: the filters run, then the watchers hear the change.</summary>
    public virtual void Edit(int start, int end, string source)
    {
        foreach (var f in EffectiveFilters())
            if (f.FilterFormatted(new global::Java.Lang.String(source), 0, source.Length, new SpannableStringBuilder(text), start, end) is { } r) source = r.ToString();
        Change(text[..start] + source + text[end..], null, start, end - start, source.Length);
        SelectionEnd = start + source.Length;
    }

    void Replace(string value, ICharSequence spanned, bool filter)
    {
        if (filter)
            foreach (var f in EffectiveFilters())
                if (f.FilterFormatted(new global::Java.Lang.String(value), 0, value.Length, new SpannableStringBuilder(""), 0, 0) is { } r) { value = r.ToString(); spanned = null; }
        Change(value, spanned, 0, text.Length, value.Length);
        SelectionEnd = value.Length;
    }

    void Change(string value, ICharSequence spanned, int start, int before, int count)
    {
        var old = new global::Java.Lang.String(text);
        foreach (var w in watchers.ToList()) w.BeforeTextChanged(old, start, before, count);
        BeforeTextChanged?.Invoke(this, new global::Android.Text.TextChangedEventArgs(old, start, before, count));
        text = value;
        formatted = spanned;
        var now = new global::Java.Lang.String(text);
        OnTextChanged(now, start, before, count);
        foreach (var w in watchers.ToList()) w.OnTextChanged(now, start, before, count);
        TextChanged?.Invoke(this, new global::Android.Text.TextChangedEventArgs(now, start, before, count));
        var editable = new SpannableStringBuilder(text);
        foreach (var w in watchers.ToList()) w.AfterTextChanged(editable);
        AfterTextChanged?.Invoke(this, new global::Android.Text.AfterTextChangedEventArgs(editable));
    }

    IEnumerable<IInputFilter> EffectiveFilters() => KeyListener is IInputFilter k ? filters.Append(k) : filters;
    protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter) { }
    public virtual void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
    public virtual void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);
    public virtual void SetFilters(IInputFilter[] filters) => this.filters = filters ?? Array.Empty<IInputFilter>();
    public virtual void SetOnEditorActionListener(IOnEditorActionListener listener) => editorActionListener = listener;
    /// <summary>The keyboard's action key (Done, Next, Search …) was pressed.</summary>
    public virtual void OnEditorAction(ImeAction actionCode)
    {
        if (editorActionListener != null && editorActionListener.OnEditorAction(this, actionCode, null)) return;
        EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode, null));
    }
    public virtual void SetSelection(int index) => SelectionEnd = index >= 0 && index <= text.Length ? index : throw new global::Java.Lang.IndexOutOfBoundsException("setSpan (" + index + " ... " + index + ") ends beyond length " + text.Length);
    public virtual void SetSelection(int start, int stop) => SetSelection(stop);
    public virtual void SetMaxLines(int maxLines) => MaxLines = maxLines;
    public virtual void SetLines(int lines) => MaxLines = lines;
    public virtual void SetLineSpacing(float add, float mult) { LineSpacingExtra = add; LineSpacingMultiplier = mult; }
    public virtual void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
    public virtual void SetTextColor(ColorStateList colors) => CurrentTextColor = colors.DefaultColor;
    /// <summary>
    /// Has an empty body in this stub, so the style's colour, size and typeface are not applied,
    /// unlike Android, which copies them from the text appearance resource onto the view.
    /// </summary>
    public virtual void SetTextAppearance(int resId) { }
    public virtual void SetTextSize(global::Android.Util.ComplexUnitType unit, float size) => TextSize = size;
    public virtual void SetTypeface(Typeface tf, global::Android.Graphics.TypefaceStyle style) => Typeface = tf;
    public virtual void SetHighlightColor(Color color) { }
    public virtual void SetLinkTextColor(Color color) { }
    public virtual void SetHintTextColor(Color color) { }
    public virtual void SetCursorVisible(bool visible) { }
    public virtual void SetRawInputType(InputTypes type) => inputType = type;
    public virtual void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;
    /// <summary>
    /// These compound-drawable setters, and the highlight, link, hint colour and cursor setters
    /// above, do nothing and store nothing in this stub, unlike Android, which shows and keeps what
    /// they set.
    /// </summary>
    public virtual void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
    public virtual void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
    public virtual void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
    public override bool OnCheckIsTextEditor() => this is EditText;

    public sealed class BufferType
    {
        public static BufferType Normal { get; } = new();
        public static BufferType Spannable { get; } = new();
        public static BufferType Editable { get; } = new();
    }
    public class EditorActionEventArgs : EventArgs
    {
        public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
        public bool Handled { get; set; }
        public ImeAction ActionId { get; }
        public KeyEvent Event { get; }
    }
    public interface IOnEditorActionListener : global::Android.Runtime.IJavaObject
    {
        bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
    }
}
public class EditText : TextView
{
    public EditText(Context context) : base(context) { }
    public EditText(Context context, IAttributeSet attrs) : base(context) { }
    public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
    /// <summary>
    /// A new builder is made from Text on each read in this stub, so changing it leaves the field's
    /// text as it was, unlike Android, where this is the view's live editable buffer.
    /// </summary>
    public virtual IEditable EditableText => new SpannableStringBuilder(Text);
    public virtual void SelectAll() => SetSelection(Text.Length);
}
public class AutoCompleteTextView : EditText
{
    public AutoCompleteTextView(Context context) : base(context) { }
    public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context) { }
    public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
    public virtual IListAdapter Adapter { get; set; }
    public virtual int Threshold { get; set; } = 2;
    ListPopupWindow popup;
    public virtual bool IsPopupShowing => popup?.IsShowing == true;
    /// <summary>The drop-down is a ListPopupWindow over the adapter, anchored to this field.</summary>
    public virtual void ShowDropDown()
    {
        if (popup == null) { popup = new ListPopupWindow(Context) { AnchorView = this }; popup.ItemClick += (s, e) => PerformItemClick(e.Position); }
        popup.SetAdapter(Adapter);
        if (!popup.IsShowing) popup.Show();
    }
    public virtual void DismissDropDown() { if (IsPopupShowing) popup.Dismiss(); }
    /// <summary>A tap on a field with a drop-down list opens the list (Material's exposed drop-down menu).</summary>
    public override bool PerformClick() { base.PerformClick(); if (Adapter?.Count > 0) ShowDropDown(); return true; }
    public virtual void SetDropDownBackgroundDrawable(Drawable d) { }
    /// <summary>
    /// The filter flag is ignored in this stub and the text is set as by Text; on Android, false
    /// sets the text without filtering the adapter or showing the drop-down.
    /// </summary>
    public virtual void SetText(string text, bool filter) => Text = text;
    /// <summary>A tap on a row of the drop-down: a row with its own click handler takes it; else the text becomes the item's and ItemClick is raised.</summary>
    public virtual void PerformItemClick(int position)
    {
        var view = Adapter.GetView(position, null, null);
        if (view.PerformClick()) return;
        Text = Adapter.GetItem(position)?.ToString();
        ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, view, position, Adapter.GetItemId(position)));
        DismissDropDown();
    }
}
public class Button : TextView
{
    public Button(Context context) : base(context) { }
    public Button(Context context, IAttributeSet attrs) : base(context) { }
    public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
}
public abstract class CompoundButton : Button
{
    bool isChecked;
    IOnCheckedChangeListener listener;
    protected CompoundButton(Context context) : base(context) { }
    protected CompoundButton(Context context, IAttributeSet attrs) : base(context) { }
    public event EventHandler<CheckedChangeEventArgs> CheckedChange;
    public virtual bool Checked
    {
        get => isChecked;
        set
        {
            if (isChecked == value) return;
            isChecked = value;
            listener?.OnCheckedChanged(this, value);
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            if (value && this is RadioButton radio && Parent is RadioGroup group) group.ChildChecked(radio);
        }
    }
    public virtual void Toggle() => Checked = !Checked;
    public override bool PerformClick() { Toggle(); return base.PerformClick() | true; }
    public virtual void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;
    public virtual void SetButtonDrawable(Drawable d) { }
    public virtual ColorStateList ButtonTintList { get; set; }
    public class CheckedChangeEventArgs : EventArgs
    {
        public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
        public bool IsChecked { get; }
    }
    public interface IOnCheckedChangeListener : global::Android.Runtime.IJavaObject { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
}
public class CheckBox : CompoundButton
{
    public CheckBox(Context context) : base(context) { }
    public CheckBox(Context context, IAttributeSet attrs) : base(context) { }
}
public class RadioButton : CompoundButton
{
    public RadioButton(Context context) : base(context) { }
    public RadioButton(Context context, IAttributeSet attrs) : base(context) { }
    public override void Toggle() { if (!Checked) Checked = true; }
}
public class Switch : CompoundButton
{
    public Switch(Context context) : base(context) { }
    public Switch(Context context, IAttributeSet attrs) : base(context) { }
}
public class ImageView : View
{
    public ImageView(Context context) : base(context) { }
    public ImageView(Context context, IAttributeSet attrs) : base(context) { }
    public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
    public virtual Drawable Drawable { get; private set; }
    public virtual int ImageResource { get; private set; }
    public virtual ColorStateList ImageTintList { get; set; }
    public virtual void SetImageResource(int resId) { ImageResource = resId; Drawable = resId == 0 ? null : Resources.GetDrawable(resId, null); }
    public virtual void SetImageBitmap(Bitmap bm) { ImageResource = 0; Drawable = bm == null ? null : new BitmapDrawable(bm); }
    public virtual void SetImageDrawable(Drawable drawable) { ImageResource = 0; Drawable = drawable; }
    public virtual void SetAdjustViewBounds(bool adjustViewBounds) { }
    /// <summary>
    /// SetScaleType and SetColorFilter store nothing in this stub, unlike Android, where they
    /// change how the image is scaled and tinted when drawn.
    /// </summary>
    public virtual void SetScaleType(ScaleType scaleType) { }
    public virtual void SetColorFilter(Color color) { }
    public sealed class ScaleType { public static ScaleType CenterCrop { get; } = new(); public static ScaleType FitCenter { get; } = new(); }
}
public class ImageButton : ImageView
{
    public ImageButton(Context context) : base(context) { }
    public ImageButton(Context context, IAttributeSet attrs) : base(context) { }
}
public class ProgressBar : View
{
    public ProgressBar(Context context) : base(context) { }
    public ProgressBar(Context context, IAttributeSet attrs) : base(context) { }
    public virtual int Progress { get; set; }
    public virtual int Max { get; set; } = 100;
    public virtual bool Indeterminate { get; set; }
}
public class FrameLayout : ViewGroup
{
    public FrameLayout(Context context) : base(context) { }
    public FrameLayout(Context context, IAttributeSet attrs) : base(context) { }
    public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
    public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }
    public new class LayoutParams : MarginLayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height) { }
        public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
        public virtual GravityFlags Gravity { get; set; }
    }
}
public class LinearLayout : ViewGroup
{
    public LinearLayout(Context context) : base(context) { }
    public LinearLayout(Context context, IAttributeSet attrs) : base(context) { }
    public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context) { }
    public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }
    public virtual Orientation Orientation { get; set; }
    public new class LayoutParams : MarginLayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height) { }
        public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
        public virtual GravityFlags Gravity { get; set; }
        public virtual float Weight { get; set; }
    }
}
public enum Orientation { Horizontal = 0, Vertical = 1 }
public class RelativeLayout : ViewGroup
{
    public RelativeLayout(Context context) : base(context) { }
    public RelativeLayout(Context context, IAttributeSet attrs) : base(context) { }
}
public class AbsoluteLayout : ViewGroup
{
    public AbsoluteLayout(Context context) : base(context) { }
    public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context) { }
}
public class ScrollView : FrameLayout
{
    public ScrollView(Context context) : base(context) { }
    public ScrollView(Context context, IAttributeSet attrs) : base(context) { }
    public virtual bool FillViewport { get; set; }
    /// <summary>
    /// ScrollToDescendant does nothing and FullScroll always answers true in this stub, unlike
    /// Android, where the view scrolls and FullScroll tells whether the scroll position changed.
    /// </summary>
    public virtual void ScrollToDescendant(View child) { }
    public virtual bool FullScroll(global::Android.Views.FocusSearchDirection direction) => true;
}
public class HorizontalScrollView : FrameLayout
{
    public HorizontalScrollView(Context context) : base(context) { }
    public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context) { }
}
public class RadioGroup : LinearLayout
{
    public RadioGroup(Context context) : base(context) { }
    public RadioGroup(Context context, IAttributeSet attrs) : base(context) { }
    public event EventHandler<CheckedChangeEventArgs> CheckedChange;
    public virtual int CheckedRadioButtonId { get; private set; } = -1;
    /// <summary>
    /// An id of -1 changes nothing in this stub, unlike Android, where Check(-1) clears the group
    /// just as ClearCheck does.
    /// </summary>
    public virtual void Check(int id) { if (FindViewById(id) is RadioButton b) b.Checked = true; }
    /// <summary>
    /// CheckedChange is not raised with -1 here and CheckedRadioButtonId is set only after the
    /// buttons are cleared, unlike Android, where clearing the group reports -1 to the group's
    /// checked-change listener.
    /// </summary>
    public virtual void ClearCheck() { foreach (var b in Children.OfType<RadioButton>()) b.Checked = false; CheckedRadioButtonId = -1; }
    internal void ChildChecked(RadioButton button)
    {
        foreach (var other in Children.OfType<RadioButton>().Where(b => b != button)) other.Checked = false;
        CheckedRadioButtonId = button.Id;
        CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
    }
    public class CheckedChangeEventArgs : EventArgs
    {
        public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
        public int CheckedId { get; }
    }
    public new class LayoutParams : LinearLayout.LayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height) { }
    }
}
public class DatePicker : FrameLayout
{
    // The picker's keyboard input mode: one field (android:id/input) holding yyyy-MM-dd.
    readonly EditText input;
    /// <summary>
    /// Year, Month and DayOfMonth stay 0 until UpdateDate is called or the input field gets a
    /// parsable date, unlike Android, where a new DatePicker starts at the current date.
    /// </summary>
    public DatePicker(Context context) : base(context)
    {
        input = new EditText(context) { Id = 16908297 };
        input.AfterTextChanged += (s, e) =>
        {
            if (DateTime.TryParseExact(input.Text, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var d)) (Year, Month, DayOfMonth) = (d.Year, d.Month - 1, d.Day);
        };
        AddView(input);
    }
    /// <summary>
    /// MinDate and MaxDate are only stored in this stub; a date outside them is kept as given,
    /// unlike Android, which clamps the shown date to the range.
    /// </summary>
    public virtual long MinDate { get; set; }
    public virtual long MaxDate { get; set; }
    public virtual int Year { get; private set; }
    public virtual int Month { get; private set; }
    public virtual int DayOfMonth { get; private set; }
    public virtual void UpdateDate(int year, int month, int dayOfMonth) => input.Text = $"{year:0000}-{month + 1:00}-{dayOfMonth:00}";
}
public class Toast : Object
{
    public virtual string Text { get; private set; }
    public virtual ToastLength Duration { get; set; }
    public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text, Duration = duration };
    public static Toast MakeText(Context context, ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);
    public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);
    public virtual void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
    /// <summary>Recorded in Shown.Toasts.</summary>
    public virtual void Show() { lock (global::Android.App.Shown.Toasts) global::Android.App.Shown.Toasts.Add(Text); }
    public virtual void Cancel() { }
}
public enum ToastLength { Short = 0, Long = 1 }
public enum InputMethod { FromFocusable = 0, Needed = 1, NotNeeded = 2 }
public class PopupWindow : Object
{
    public PopupWindow(Context context) { }
    public PopupWindow(View contentView, int width, int height) : this(contentView, width, height, false) { }
    public PopupWindow(View contentView, int width, int height, bool focusable) { ContentView = contentView; Width = width; Height = height; Focusable = focusable; }
    public event EventHandler DismissEvent;
    public virtual View ContentView { get; set; }
    public virtual int Width { get; set; }
    public virtual int Height { get; set; }
    public virtual bool Focusable { get; set; }
    public virtual bool OutsideTouchable { get; set; }
    public virtual InputMethod InputMethodMode { get; set; }
    public virtual SoftInput SoftInputMode { get; set; }
    public virtual bool IsShowing { get; private set; }
    public virtual int AnimationStyle { get; set; }
    public virtual void SetBackgroundDrawable(Drawable background) { }
    public virtual void ShowAsDropDown(View anchor) => IsShowing = true;
    public virtual void ShowAsDropDown(View anchor, int xoff, int yoff) => IsShowing = true;
    public virtual void ShowAsDropDown(View anchor, int xoff, int yoff, GravityFlags gravity) => IsShowing = true;
    public virtual void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => IsShowing = true;
    /// <summary>
    /// This overload ignores its anchor, offsets and size in this stub, unlike Android, which moves
    /// and resizes the showing popup.
    /// </summary>
    public virtual void Update(View anchor, int xoff, int yoff, int width, int height) { }
    public virtual void Update(int width, int height) { Width = width; Height = height; }
    public virtual void Dismiss() { if (!IsShowing) return; IsShowing = false; DismissEvent?.Invoke(this, EventArgs.Empty); }
}
public class ListPopupWindow : Object
{
    public ListPopupWindow(Context context) { }
    public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
    public virtual View AnchorView { get; set; }
    public virtual int Width { get; set; }
    public virtual bool IsShowing { get; private set; }
    public IListAdapter Adapter { get; private set; }
    public virtual void SetAdapter(IListAdapter adapter) => Adapter = adapter;
    /// <summary>Recorded in Shown.Popups while showing.</summary>
    public virtual void Show() { IsShowing = true; lock (global::Android.App.Shown.Popups) global::Android.App.Shown.Popups.Add(this); }
    public virtual void Dismiss() { IsShowing = false; lock (global::Android.App.Shown.Popups) global::Android.App.Shown.Popups.Remove(this); }
    public virtual bool PerformItemClick(int position)
    {
        if (!IsShowing) return false;
        ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, Adapter.GetView(position, null, null), position, Adapter.GetItemId(position)));
        return true;
    }
}

public interface IAdapter : global::Android.Runtime.IJavaObject
{
    int Count { get; }
    Object GetItem(int position);
    long GetItemId(int position);
    View GetView(int position, View convertView, ViewGroup parent);
    void RegisterDataSetObserver(global::Android.Database.DataSetObserver observer);
    void UnregisterDataSetObserver(global::Android.Database.DataSetObserver observer);
}
public interface IListAdapter : IAdapter { }
public interface ISpinnerAdapter : IAdapter
{
    View GetDropDownView(int position, View convertView, ViewGroup parent);
}
public interface IFilterable : global::Android.Runtime.IJavaObject { }
public abstract class BaseAdapter : Object, IListAdapter, ISpinnerAdapter
{
    readonly List<global::Android.Database.DataSetObserver> observers = new();
    protected BaseAdapter() { }
    public abstract int Count { get; }
    public abstract Object GetItem(int position);
    public abstract long GetItemId(int position);
    public abstract View GetView(int position, View convertView, ViewGroup parent);
    public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
    public virtual bool IsEmpty => Count == 0;
    public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToList()) o.OnChanged(); }
    public virtual void NotifyDataSetInvalidated() => NotifyDataSetChanged();
    public virtual void RegisterDataSetObserver(global::Android.Database.DataSetObserver observer) => observers.Add(observer);
    public virtual void UnregisterDataSetObserver(global::Android.Database.DataSetObserver observer) => observers.Remove(observer);
}
public abstract class BaseAdapter<T> : BaseAdapter
{
    public abstract T this[int position] { get; }
    public override Object GetItem(int position) => this[position] as Object ?? new JavaObjectWrapper(this[position]);
}
/// <summary>A .NET value handed out where Java wants an object.</summary>
public sealed class JavaObjectWrapper : Object
{
    public JavaObjectWrapper(object instance) { Instance = instance; }
    public object Instance { get; }
    public override string ToString() => Instance?.ToString();
}
/// <summary>Shows each item's text in the text view of its item layout (android's simple layouts are a plain TextView).</summary>
public class ArrayAdapter : BaseAdapter, IFilterable
{
    readonly Context context;
    readonly int resource, textViewId;
    int dropDownResource;
    protected readonly System.Collections.IList Objects;
    public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>()) { }
    public ArrayAdapter(Context context, int resource, System.Collections.IList objects) : this(context, resource, 0, objects) { }
    public ArrayAdapter(Context context, int resource, int textViewResourceId, System.Collections.IList objects)
    {
        this.context = context; this.resource = dropDownResource = resource; textViewId = textViewResourceId; Objects = objects;
    }
    public Context Context => context;
    public override int Count => Objects.Count;
    public override Object GetItem(int position) => Objects[position] as Object ?? new JavaObjectWrapper(Objects[position]);
    public override long GetItemId(int position) => position;
    public virtual int GetPosition(object item) => Objects.IndexOf(item);
    public virtual void Add(object item) { Objects.Add(item); NotifyDataSetChanged(); }
    public virtual void AddAll(System.Collections.ICollection collection) { foreach (var item in collection) Objects.Add(item); NotifyDataSetChanged(); }
    public virtual void Clear() { Objects.Clear(); NotifyDataSetChanged(); }
    public virtual void SetDropDownViewResource(int resource) => dropDownResource = resource;
    public override View GetView(int position, View convertView, ViewGroup parent) => ItemView(position, convertView, parent, resource);
    public override View GetDropDownView(int position, View convertView, ViewGroup parent) => ItemView(position, convertView, parent, dropDownResource);
    View ItemView(int position, View convertView, ViewGroup parent, int layout)
    {
        var view = convertView ?? (layout < 0x7f000000 ? new TextView(context) { Id = global::Android.Resource.Id.Text1 } : LayoutInflater.From(context).Inflate(layout, parent, false));
        var text = textViewId == 0 ? view as TextView : view.FindViewById<TextView>(textViewId);
        text.Text = Objects[position]?.ToString();
        return view;
    }
}
public class ArrayAdapter<T> : ArrayAdapter
{
    public ArrayAdapter(Context context, int resource) : base(context, resource, new List<T>()) { }
    public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, (System.Collections.IList)objects) { }
    public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, (System.Collections.IList)objects) { }
    public new T GetItem(int position) => (T)Objects[position];
}

/// <summary>Shows a view for every item of its adapter, rebuilt when the adapter is notified.</summary>
public abstract class AdapterView : ViewGroup
{
    readonly global::Android.Database.DataSetObserver observer;
    IAdapter adapter;
    protected AdapterView(Context context) : base(context) { observer = new global::Android.Database.DataSetObserver(Refresh); }
    public event EventHandler<ItemClickEventArgs> ItemClick;
    public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
    public event EventHandler<ItemSelectedEventArgs> ItemSelected;
    public event EventHandler<NothingSelectedEventArgs> NothingSelected;
    public virtual int SelectedItemPosition { get; private set; } = -1;
    public virtual long SelectedItemId => SelectedItemPosition < 0 ? long.MinValue : adapter.GetItemId(SelectedItemPosition);
    public virtual Object SelectedItem => SelectedItemPosition < 0 ? null : adapter.GetItem(SelectedItemPosition);
    public virtual int Count => adapter?.Count ?? 0;
    protected IAdapter RawAdapter
    {
        get => adapter;
        set
        {
            adapter?.UnregisterDataSetObserver(observer);
            adapter = value;
            adapter?.RegisterDataSetObserver(observer);
            Refresh();
        }
    }
    protected virtual void Refresh()
    {
        RemoveAllViews();
        if (adapter == null) return;
        for (var i = 0; i < adapter.Count; i++) AddView(ItemView(i));
    }
    protected virtual View ItemView(int position) => adapter.GetView(position, null, this);
    public virtual Object GetItemAtPosition(int position) => adapter.GetItem(position);
    public virtual int GetPositionForView(View view) { for (var i = 0; i < ChildCount; i++) if (GetChildAt(i) is var c && (c == view || c is ViewGroup g && g.IsAncestorOf(view))) return i; return -1; }
    /// <summary>A tap on an item.</summary>
    public virtual bool PerformItemClick(View view, int position, long id)
    {
        if (ItemClick == null) return false;
        ItemClick(this, new ItemClickEventArgs(this, view, position, id));
        return true;
    }
    public virtual bool PerformItemLongClick(int position)
    {
        var args = new ItemLongClickEventArgs(true, this, GetChildAt(position), position, adapter.GetItemId(position));
        ItemLongClick?.Invoke(this, args);
        return ItemLongClick != null && args.Handled;
    }
    public virtual void SetSelection(int position)
    {
        if (position == SelectedItemPosition) return;
        SelectedItemPosition = position;
        if (position < 0) NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        else ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, adapter.GetItemId(position)));
    }
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
        public AdapterView Parent { get; }
        public View View { get; }
        public int Position { get; }
        public long Id { get; }
    }
    public class ItemLongClickEventArgs : ItemClickEventArgs
    {
        public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
        public bool Handled { get; set; }
    }
    public class ItemSelectedEventArgs : ItemClickEventArgs
    {
        public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
    }
    public class NothingSelectedEventArgs : EventArgs
    {
        public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
        public AdapterView Parent { get; }
    }
}
public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
{
    protected AdapterView(Context context) : base(context) { }
    public virtual T Adapter { get => (T)RawAdapter; set => RawAdapter = value; }
}
public abstract class AbsListView : AdapterView<IListAdapter>
{
    protected AbsListView(Context context) : base(context) { }
    public virtual bool SmoothScrollbar { get; set; }
}
public class ListView : AbsListView
{
    public ListView(Context context) : base(context) { }
    public ListView(Context context, IAttributeSet attrs) : base(context) { }
    public virtual int DividerHeight { get; set; }
    public virtual Drawable Divider { get; set; }
}
public class GridView : AbsListView
{
    public GridView(Context context) : base(context) { }
    public GridView(Context context, IAttributeSet attrs) : base(context) { }
    public virtual int NumColumns { get; set; }
}
public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
{
    protected AbsSpinner(Context context) : base(context) { }
    /// <summary>As on Android, a new adapter selects its first item, reported on the main queue.</summary>
    protected override void Refresh()
    {
        base.Refresh();
        if (SelectedItemPosition >= Count) SetSelection(Count - 1);
        if (SelectedItemPosition < 0 && Count > 0) MainQueue.Post(() => { if (SelectedItemPosition < 0 && Count > 0) SetSelection(0); });
    }
    /// <summary>
    /// Every item's view comes from GetDropDownView in this stub, as if the list were always open,
    /// unlike Android, where the closed spinner shows only the selected item through GetView and
    /// drop-down views are built only while the list is open.
    /// </summary>
    protected override View ItemView(int position) => Adapter.GetDropDownView(position, null, this);
}
public class Spinner : AbsSpinner
{
    public Spinner(Context context) : base(context) { }
    /// <summary>
    /// As with the text views, the attribute set is ignored in this stub, so entries and other XML
    /// attributes set on the spinner are not applied, unlike Android.
    /// </summary>
    public Spinner(Context context, IAttributeSet attrs) : base(context) { }
}
