/*
 * Captures a handwritten signature as touch strokes on a FrameLayout. Touch events build a list of
 * strokes, each a list of points. OnDraw paints them at scale 1, and GetImage paints them into a
 * bitmap with an offset and a scale; GetImageStreamAsync compresses that bitmap. The overlay views
 * for the line, caption, prompt and clear label are added once in Initialize, and the clear label
 * shows after a stroke when it has text. Clear empties the strokes and raises Cleared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mobile.Core.Utilities.SignaturePad.Base;
using Mobile.Core.Utilities.SignaturePad.Utils;
using Color = Android.Graphics.Color;
using PointF = System.Drawing.PointF;

namespace Mobile.Core.Common.Droid.Services.SignaturePad.SignatureViews
{
    /// <summary>
    /// Signature pad: each touch from down to up becomes a stroke of points, drawn on the view and
    /// rendered into an image on request. A signature line, caption, "X" prompt and clear label sit
    /// on top.
    /// </summary>
    public class SignaturePadView : FrameLayout
    {
        /// <summary>
        /// Every stroke, finished or in progress; the stroke being drawn is also referenced by
        /// currentStroke.
        /// </summary>
        private readonly List<List<PointF>> strokes = new();
        /// <summary>
        /// Null between an up event and the next down, so stray move or up events are ignored.
        /// </summary>
        private List<PointF> currentStroke;
        private TextView clearLabel;

        public SignaturePadView(Context context) : base(context)
        {
            Initialize();
        }

        public SignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public event EventHandler StrokeCompleted;
        public event EventHandler Cleared;

        public View SignatureLine { get; private set; }
        public TextView Caption { get; private set; }
        public TextView SignaturePrompt { get; private set; }
        public float StrokeWidth { get; set; } = 2f;
        public Color StrokeColor { get; set; } = Color.Black;

        public string CaptionText
        {
            get => Caption.Text;
            set => Caption.Text = value;
        }

        public string ClearLabelText
        {
            get => clearLabel.Text;
            set => clearLabel.Text = value;
        }

        public bool IsBlank => strokes.Count == 0;

        /// <summary>
        /// All stroke points in drawing order, with an empty point (0,0) marking each pen-up between
        /// two strokes.
        /// </summary>
        public PointF[] Points => strokes.SelectMany((stroke, i) => i == 0 ? stroke : stroke.Prepend(PointF.Empty)).ToArray();

        private void Initialize()
        {
            // A FrameLayout skips OnDraw by default; without this call the strokes would not be
            // painted.
            SetWillNotDraw(false);

            SignatureLine = new View(Context);
            SignatureLine.SetBackgroundColor(Color.Gray);
            AddView(SignatureLine, new LayoutParams(ViewGroup.LayoutParams.MatchParent, 2, GravityFlags.Bottom) { BottomMargin = 48 });

            Caption = new TextView(Context);
            AddView(Caption, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Bottom | GravityFlags.CenterHorizontal));

            SignaturePrompt = new TextView(Context) { Text = "X" };
            AddView(SignaturePrompt, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Bottom | GravityFlags.Left) { BottomMargin = 52 });

            clearLabel = new TextView(Context) { Visibility = ViewStates.Gone };
            clearLabel.Click += (_, _) => Clear();
            AddView(clearLabel, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Top | GravityFlags.Right));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Coordinates are relative to this view, the same space the drawing uses.
            var point = new PointF(e.GetX(), e.GetY());
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    // Each down starts a new stroke, so a tap alone leaves a one-point stroke.
                    currentStroke = [point];
                    strokes.Add(currentStroke);
                    break;
                case MotionEventActions.Move when currentStroke != null:
                    var last = currentStroke[^1];
                    // Points closer than the minimum distance add nothing visible.
                    if (Math.Abs(point.X - last.X) >= InkPresenterBase.MinimumPointDistance || Math.Abs(point.Y - last.Y) >= InkPresenterBase.MinimumPointDistance)
                        currentStroke.Add(point);
                    break;
                case MotionEventActions.Up when currentStroke != null:
                    // The up point is always kept, even when it is close to the last one, so the
                    // stroke ends where the finger lifted.
                    currentStroke.Add(point);
                    currentStroke = null;
                    clearLabel.Visibility = string.IsNullOrEmpty(ClearLabelText) ? ViewStates.Gone : ViewStates.Visible;
                    Invalidate();
                    StrokeCompleted?.Invoke(this, EventArgs.Empty);
                    return true;
                // Returning false leaves other actions, and moves or ups with no stroke in
                // progress, to other handlers.
                default:
                    return false;
            }

            Invalidate();
            return true;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            DrawStrokes(canvas, StrokeColor, 1, 0, 0);
        }

        public void Clear()
        {
            strokes.Clear();
            // Clearing currentStroke stops a move that arrives mid-stroke from adding to a list
            // that is no longer drawn.
            currentStroke = null;
            clearLabel.Visibility = ViewStates.Gone;
            Invalidate();
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Renders the strokes on fillColor, scaled; shouldCrop trims the image to the strokes (plus
        /// half a stroke width), otherwise it covers the whole pad. The scale is the same on both
        /// axes, so the aspect ratio is always kept. Null when blank.
        /// </summary>
        public Bitmap GetImage(Color strokeColor, Color fillColor, float scale, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            if (IsBlank)
                return null;

            var allPoints = strokes.SelectMany(stroke => stroke).ToList();
            var margin = StrokeWidth / 2;
            // Example with StrokeWidth 2 and scale 2, for points with X 10..110 and Y 20..60: left
            // 9, top 19, right 111, bottom 61, giving a 204 by 84 bitmap. Left and top never go
            // below 0.
            var left = shouldCrop ? Math.Max(0, allPoints.Min(p => p.X) - margin) : 0;
            var top = shouldCrop ? Math.Max(0, allPoints.Min(p => p.Y) - margin) : 0;
            var right = allPoints.Max(p => p.X) + margin;
            var bottom = allPoints.Max(p => p.Y) + margin;
            if (!shouldCrop)
            {
                // Without cropping, the image spans at least the view's size, and further if a
                // stroke ran past the edge.
                right = Math.Max(right, Width);
                bottom = Math.Max(bottom, Height);
            }

            // Ceiling keeps a fractional extent from clipping the last row or column.
            var image = Bitmap.CreateBitmap((int)Math.Ceiling((right - left) * scale), (int)Math.Ceiling((bottom - top) * scale), Bitmap.Config.Argb8888);
            using var canvas = new Canvas(image);
            canvas.DrawColor(fillColor);
            DrawStrokes(canvas, strokeColor, scale, left, top);
            return image;
        }

        /// <summary>
        /// The whole pad as PNG (transparent background) or JPEG (white); null when blank.
        /// </summary>
        public async Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            var isPng = format == SignatureImageFormat.Png;
            // Scale 1 without cropping gives the pad at its view size; the bitmap is disposed once
            // it is compressed.
            using var image = GetImage(StrokeColor, isPng ? Color.Transparent : Color.White, 1, false);
            if (image == null)
                return null;

            var stream = new MemoryStream();
            await image.CompressAsync(isPng ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, 100, stream);
            // Rewound so the caller reads from the start; the caller owns and disposes the stream.
            stream.Position = 0;
            return stream;
        }

        private void DrawStrokes(Canvas canvas, Color color, float scale, float offsetX, float offsetY)
        {
            using var paint = new Paint { Color = color, StrokeWidth = StrokeWidth * scale, AntiAlias = true, StrokeCap = Paint.Cap.Round };
            foreach (var stroke in strokes)
            {
                // A one-point stroke is drawn as a zero-length line, i.e. a dot.
                for (var i = 0; i < stroke.Count; i++)
                {
                    // Each point is joined to the one before it, and points are shifted by the
                    // crop offset before scaling.
                    var from = stroke[Math.Max(0, i - 1)];
                    var to = stroke[i];
                    canvas.DrawLine((from.X - offsetX) * scale, (from.Y - offsetY) * scale, (to.X - offsetX) * scale, (to.Y - offsetY) * scale, paint);
                }
            }
        }
    }
}
