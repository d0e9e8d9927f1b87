/*
 * A TextView that shortens its text to fit its maximum line count, putting the ellipsis at the
 * start, at the end, or in the middle of the last allowed line, as chosen by a custom layout
 * attribute. Text set from outside is saved as the full text and marks the view stale; changes to
 * max lines or size also mark it stale. OnDraw then rebuilds the shown text from the full text
 * before drawing. Trimming lays out candidate strings with a StaticLayout at the current content
 * width and drops words or characters until the line count fits. Changes to the ellipsized state
 * are reported through EllipsizeStateChanged.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace Mobile.Core.Common.Droid.Views
{
    public class EllipsizingTextView : TextView
    {
        private bool _isEllipsized;
        /// <summary>
        /// Set when the text, size or max lines change, and cleared by ResetText.
        /// </summary>
        private bool _isStale;
        /// <summary>
        /// Raised while ResetText writes the shortened text, so OnTextChanged does not treat it as
        /// new full text.
        /// </summary>
        private bool _programmaticChange;
        private string _fullText;
        /// <summary>
        /// -1 means no limit; ResetText then shows the full text unchanged.
        /// </summary>
        private int _maxLines = -1;
        /// <summary>
        /// Copied in SetLineSpacing so that working layouts break lines the same way the view does.
        /// </summary>
        private float _lineSpacingMultiplier = 1.0f;
        private float _lineAdditionalVerticalPadding;
        /// <summary>
        /// ResetText trims only when this is Start, End or Middle.
        /// </summary>
        private Android.Text.TextUtils.TruncateAt _customEllipsize;

        private const string ELLIPSIS = "...";
        private const string _androidNamespace = "http://schemas.android.com/apk/res/android";
        private const string _appNamespace = "http://schemas.android.com/apk/res-auto";
        private const string _propertyMaxLines = "maxLines";
        private const string _propertyAndroidEllipsize = "ellipsize";
        private const string _propertyCustomEllipsize = "customEllipsize";

        public event EllipsizeEvent EllipsizeStateChanged;

        public bool IsEllipsized
        {
            get { return _isEllipsized; }
        }

        /// <summary>
        /// This constructor skips Initialize, so no attributes are read and _customEllipsize stays
        /// null.
        /// </summary>
        public EllipsizingTextView(Context context) : base(context)
        {

        }

        public EllipsizingTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Initialize(attrs);
        }

        public EllipsizingTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Initialize(attrs);
        }

        public EllipsizingTextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The platform ellipsize attribute sets the base mode and the custom attribute sets the
        /// mode this class applies. When a custom mode is given, the base mode falls back to End if
        /// the platform value is missing or unrecognised.
        /// </summary>
        void Initialize(IAttributeSet attrs)
        {
            string ellipsize = attrs.GetAttributeValue(_androidNamespace, _propertyAndroidEllipsize);
            string customEllipsize = attrs.GetAttributeValue(_appNamespace, _propertyCustomEllipsize);
            int lines = attrs.GetAttributeIntValue(_androidNamespace, _propertyMaxLines, -1);

            if (customEllipsize != null)
            {
                this.Ellipsize = this.PlatformEllipsizeFromString(ellipsize) ?? Android.Text.TextUtils.TruncateAt.End;
                _customEllipsize = this.EllipsizeFromString(customEllipsize);
            }
            else
            {
                this.Ellipsize = this.PlatformEllipsizeFromString(ellipsize);
            }
            // Goes through the override, so _maxLines is stored and the view is marked stale.
            this.SetMaxLines(lines);
        }

        public override void SetMaxLines(int maxLines)
        {
            base.SetMaxLines(maxLines);
            this._maxLines = maxLines;
            this._isStale = true;
        }

        public override void SetLineSpacing(float add, float mult)
        {
            this._lineAdditionalVerticalPadding = add;
            this._lineSpacingMultiplier = mult;

            base.SetLineSpacing(add, mult);
        }

        protected override void OnTextChanged(ICharSequence text, int start, int before, int after)
        {
            base.OnTextChanged(text, start, before, after);

            // Only outside changes replace _fullText; text written by ResetText is skipped through
            // _programmaticChange.
            if (!_programmaticChange)
            {
                _fullText = text.ToString();
                _isStale = true;
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            _isStale = true;
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Rebuilds the text lazily just before drawing, when the width used by the working
            // layouts is known.
            if (_isStale)
            {
                ResetText();
            }

            base.OnDraw(canvas);
        }

        public int GetMaxLines()
        {
            return _maxLines;
        }

        /// <summary>
        /// Measures a candidate string with the view's paint, content width, alignment and line
        /// spacing, without extra font padding.
        /// </summary>
        private StaticLayout CreateWorkingLayout(string workingText)
        {
            return new StaticLayout(workingText, Paint,
                     Width - PaddingLeft - PaddingRight,
                     Layout.GetAlignment(), _lineSpacingMultiplier,
                     _lineAdditionalVerticalPadding, false);
        }

        /// <summary>
        /// Maps the custom attribute: "0" is start, "1" is end, "2" is middle, and any other value
        /// gives null.
        /// </summary>
        private Android.Text.TextUtils.TruncateAt EllipsizeFromString(string value)
        {
            if (value == null)
                return null;

            value = value.ToLower();

            switch (value)
            {
                case "0":
                    return Android.Text.TextUtils.TruncateAt.Start;
                case "1":
                    return Android.Text.TextUtils.TruncateAt.End;
                case "2":
                    return Android.Text.TextUtils.TruncateAt.Middle;
                default:
                    return null;
            }
        }

        private Android.Text.TextUtils.TruncateAt PlatformEllipsizeFromString(string value)
        {
            // android:ellipsize values: "1" start, "2" middle, "3" end. Any other value gives null.
            switch (value)
            {
                case "1":
                    return Android.Text.TextUtils.TruncateAt.Start;
                case "2":
                    return Android.Text.TextUtils.TruncateAt.Middle;
                case "3":
                    return Android.Text.TextUtils.TruncateAt.End;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Lays out the full text at the current width. If it needs more than maxLines lines, the
        /// chosen mode cuts it. Text is replaced only when it differs, and the event fires only
        /// when the ellipsized state flips.
        /// </summary>
        private void ResetText()
        {
            int maxLines = GetMaxLines();
            string workingText = _fullText;
            bool ellipsized = false;

            if (maxLines != -1)
            {
                Layout layout = CreateWorkingLayout(workingText);

                int originalLineCount = layout.LineCount;

                if (originalLineCount > maxLines)
                {
                    if (_customEllipsize == Android.Text.TextUtils.TruncateAt.Start)
                    {
                        workingText = GetTextByTruncatingAtStart(layout, originalLineCount, maxLines);
                    }
                    else if (_customEllipsize == Android.Text.TextUtils.TruncateAt.End)
                    {
                        workingText = GetTextByTruncatingAtEnd(layout, maxLines);
                    }
                    else if (_customEllipsize == Android.Text.TextUtils.TruncateAt.Middle)
                    {
                        workingText = GetTextByTruncatingAtCenterOfLastLine(layout, originalLineCount, maxLines);
                    }

                    ellipsized = true;
                }
            }

            if (workingText != Text)
            {
                // Setting Text calls OnTextChanged at once; the finally clears the flag even if
                // the assignment throws.
                _programmaticChange = true;

                try
                {
                    Text = workingText;
                }
                finally
                {
                    _programmaticChange = false;
                }
            }

            _isStale = false;

            if (ellipsized != _isEllipsized)
            {
                _isEllipsized = ellipsized;

                EllipsizeStateChanged?.Invoke(ellipsized);
            }
        }

        private string GetTextByTruncatingAtStart(Layout layout, int originalLineCount, int maxLines)
        {
            int cutoffPoint = layout.GetLineStart(originalLineCount - maxLines - 1);

            var workingText = _fullText.Substring(cutoffPoint, _fullText.Length - cutoffPoint).Trim();

            while (CreateWorkingLayout("..." + workingText).LineCount > maxLines)
            {
                int indexOf = workingText.IndexOf(' ');

                if (indexOf == -1)
                {
                    workingText = workingText.Substring(1, workingText.Length - 1);
                }
                else
                {
                    workingText = workingText.Substring(indexOf + 1, workingText.Length - (indexOf + 1));
                }
            }

            return "..." + workingText;
        }

        private string GetTextByTruncatingAtEnd(Layout layout, int maxLines)
        {
            string workingText = _fullText.Substring(0, layout.GetLineEnd(maxLines - 1)).Trim();

            while (CreateWorkingLayout(workingText + ELLIPSIS).LineCount > maxLines)
            {
                int lastSpace = workingText.LastIndexOf(' ');

                if (lastSpace == -1)
                {
                    workingText = workingText.Substring(0, workingText.Length - 1);
                }
                else
                {
                    workingText = workingText.Substring(0, lastSpace);
                }
            }

            return workingText + ELLIPSIS;
        }

        private string GetTextByTruncatingAtCenterOfLastLine(Layout layout, int originalLineCount, int maxLines)
        {
            // The two points are the start and the end of the last allowed line.
            int middlePoint1 = layout.GetLineStart(System.Math.Max(maxLines - 1, 0));
            int middlePoint2 = layout.GetLineEnd(System.Math.Max(maxLines - 1, 0));
            // Places the cut ELLIPSIS.Length characters before the line's midpoint; a line
            // spanning 40 to 80 has midpoint 60, and the start keeps characters 0 to 57.
            int middlePoint = middlePoint1 + ((middlePoint2 - middlePoint1) / 2);
            middlePoint = middlePoint - ELLIPSIS.Length;

            // The tail is sized to roughly the removed second half of the line: with that line
            // ending at 80 and the text ending at 200, it begins at 200 - (80 - 57) + 1 = 178.
            int cutoffPoint = layout.GetLineEnd(originalLineCount - 1) - (middlePoint2 - middlePoint) + 1;

            string workingTextStart = _fullText.Substring(0, middlePoint).Trim();
            string workingTextEnd = _fullText.Substring(cutoffPoint, _fullText.Length - cutoffPoint).Trim();

            // The length guard ends the loop once the tail is empty, even if the start alone still
            // overflows.
            while (workingTextEnd.Length > 0 && CreateWorkingLayout(workingTextStart + ELLIPSIS + workingTextEnd).LineCount > maxLines)
            {
                int indexOf = workingTextEnd.IndexOf(' ');

                if (indexOf == -1)
                {
                    workingTextEnd = workingTextEnd.Substring(1, workingTextEnd.Length - 1);
                }
                else
                {
                    workingTextEnd = workingTextEnd.Substring(indexOf + 1, workingTextEnd.Length - (indexOf + 1));
                }
            }

            return workingTextStart + ELLIPSIS + workingTextEnd;
        }
    }
}
