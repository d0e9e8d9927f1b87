// Stand-in for Android: Android.Text, Android.Text.Method and Android.Text.Style, only the members
// the app calls. Text has no spans that change anything; layouts break lines at '\n' only.
namespace Android.Text
{
    using ICharSequence = global::Java.Lang.ICharSequence;
    using Object = global::Java.Lang.Object;
    using Paint = global::Android.Graphics.Paint;

    public interface ISpanned : ICharSequence { }
    public interface IEditable : ISpanned { }
    public interface ITextWatcher : global::Android.Runtime.IJavaObject
    {
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
        void AfterTextChanged(IEditable s);
    }
    public interface IInputFilter : global::Android.Runtime.IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }
    /// <summary>Keeps at most the given number of characters.</summary>
    public class InputFilterLengthFilter : Object, IInputFilter
    {
        readonly int max;
        public InputFilterLengthFilter(int max) { this.max = max; }
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = max - (dest.Length() - (dend - dstart));
            if (keep <= 0) return new global::Java.Lang.String("");
            if (keep >= end - start) return null;
            // Unlike Android's LengthFilter, this never steps back when the last kept char is a
            // high surrogate, so it can split a surrogate pair.
            return source.SubSequenceFormatted(start, start + keep);
        }
    }
    /// <summary>Text (with spans that are only kept); also the editable text of a TextView.</summary>
    public class SpannableStringBuilder : Object, IEditable
    {
        protected string Value;
        readonly List<(Object Span, int Start, int End)> spans = new();
        public SpannableStringBuilder() : this("") { }
        public SpannableStringBuilder(string text) { Value = text ?? ""; }
        public SpannableStringBuilder(ICharSequence text) : this(text?.ToString()) { }
        public char CharAt(int index) => Value[index];
        public int Length() => Value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new global::Java.Lang.String(Value.Substring(start, end - start));
        /// <summary>
        /// Flags and bounds are not checked; Android throws IndexOutOfBoundsException for a span
        /// outside the text.
        /// </summary>
        public virtual void SetSpan(Object what, int start, int end, SpanTypes flags) => spans.Add((what, start, end));
        public virtual T[] GetSpans<T>() => spans.Select(s => s.Span).OfType<T>().ToArray();
        public virtual SpannableStringBuilder Append(string text) { Value += text; return this; }
        public override string ToString() => Value;
        public IEnumerator<char> GetEnumerator() => Value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public class SpannableStringInternal : SpannableStringBuilder
    {
        public SpannableStringInternal(string text) : base(text) { }
    }
    public class SpannableString : SpannableStringInternal
    {
        public SpannableString(string text) : base(text) { }
        public SpannableString(ICharSequence text) : base(text?.ToString()) { }
    }
    public enum SpanTypes { ExclusiveExclusive = 33 }
    public class Html : Object
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);
        /// <summary>The text of the markup: line breaks and paragraphs become new lines, other tags go, entities are decoded.</summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            // Tags are dropped without spans, so bold, links and colors are lost, and a paragraph
            // ends in one new line; Android turns tags into spans and spaces paragraphs.
            var text = global::System.Text.RegularExpressions.Regex.Replace(source ?? "", @"<br\s*/?>|</p>|</div>|</li>", "\n", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = global::System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
            return new SpannableString(global::System.Net.WebUtility.HtmlDecode(text).TrimEnd('\n'));
        }
    }
    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }
    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, NumberFlagSigned = 4096, NumberFlagDecimal = 8192, TextVariationEmailAddress = 32, TextVariationPassword = 128 }
    public enum BreakStrategy { Simple = 0, HighQuality = 1, Balanced = 2 }
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(ICharSequence text, int start, int beforeCount, int afterCount) { Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }
    public class TextUtils : Object
    {
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);
        public sealed class TruncateAt
        {
            public static TruncateAt Start { get; } = new();
            public static TruncateAt Middle { get; } = new();
            public static TruncateAt End { get; } = new();
        }
    }
    public class TextPaint : Paint { }
    /// <summary>Lines end at '\n'.</summary>
    public abstract class Layout : Object
    {
        protected readonly string Text;
        readonly List<int> starts = new() { 0 };
        protected Layout(string text) { Text = text ?? ""; for (var i = 0; i < Text.Length; i++) if (Text[i] == '\n') starts.Add(i + 1); }
        public virtual int LineCount => starts.Count;
        public virtual int GetLineStart(int line) => starts[Math.Min(line, starts.Count - 1)];
        public virtual int GetLineEnd(int line) => line + 1 < starts.Count ? starts[line + 1] : Text.Length;
        /// <summary>
        /// Always normal, whatever alignment was given; Android returns the alignment the layout
        /// was built with.
        /// </summary>
        public virtual Alignment GetAlignment() => Alignment.AlignNormal;
        public sealed class Alignment
        {
            public static Alignment AlignNormal { get; } = new();
            public static Alignment AlignCenter { get; } = new();
            public static Alignment AlignOpposite { get; } = new();
        }
    }
    public class StaticLayout : Layout
    {
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingmult, float spacingadd, bool includepad) : base(source) { }
        public class Builder : Object
        {
            string text;
            public static Builder Obtain(ICharSequence source, int start, int end, TextPaint paint, int width) => new Builder { text = source.ToString()[start..end] };
            public virtual Builder SetAlignment(Alignment alignment) => this;
            public virtual Builder SetBreakStrategy(BreakStrategy breakStrategy) => this;
            public virtual Builder SetLineSpacing(float spacingAdd, float spacingMult) => this;
            public virtual Builder SetMaxLines(int maxLines) => this;
            /// <summary>
            /// Width, max lines and the other settings are ignored, so a long line never wraps and
            /// LineCount is the count of '\n' plus one; Android wraps to the width.
            /// </summary>
            public virtual StaticLayout Build() => new StaticLayout(text, null, 0, null, 1, 0, false);
        }
    }
}
namespace Android.Text.Method
{
    using ICharSequence = global::Java.Lang.ICharSequence;
    using Object = global::Java.Lang.Object;

    public interface IKeyListener : global::Android.Runtime.IJavaObject { }
    public interface IMovementMethod : global::Android.Runtime.IJavaObject { }
    /// <summary>Lets only its characters through; a TextView applies it as one of its input filters.</summary>
    public abstract class NumberKeyListener : Object, IKeyListener, global::Android.Text.IInputFilter
    {
        protected abstract char[] GetAcceptedChars();
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, global::Android.Text.ISpanned dest, int dstart, int dend)
        {
            var text = source.ToString()[start..end];
            var kept = new string(text.Where(c => GetAcceptedChars().Contains(c)).ToArray());
            return kept == text ? null : new global::Java.Lang.String(kept);
        }
    }
    public class DigitsKeyListener : NumberKeyListener
    {
        readonly char[] accepted;
        DigitsKeyListener(string accepted) { this.accepted = accepted.ToCharArray(); }
        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);
        protected override char[] GetAcceptedChars() => accepted;
    }
    public class ScrollingMovementMethod : Object, IMovementMethod { }
    public class LinkMovementMethod : ScrollingMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}
namespace Android.Text.Style
{
    using Color = global::Android.Graphics.Color;
    using TypefaceStyle = global::Android.Graphics.TypefaceStyle;
    using View = global::Android.Views.View;

    public abstract class CharacterStyle : global::Java.Lang.Object { }
    public abstract class MetricAffectingSpan : CharacterStyle { }
    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
    }
    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color.ToArgb(); }
        public int ForegroundColor { get; }
    }
    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
    }
}
