using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using System.Threading;
using Java.Nio;
using Android.Views.InputMethods;
using System.Reactive.Threading.Tasks;
using System.Collections;
using Microsoft.Maui.Storage;
using Mobile.Core.Common;
using Task = System.Threading.Tasks.Task;

namespace Mobile.Core.Common.Droid
{
	using Mobile.Core.Common.Droid.Views;

	public partial class GridCalendarGridViewAdapter : Android.Widget.BaseAdapter<CalendarDayCellViewHolder>
	{
		static bool IsSmallScreen;
		static int CellViewHeight = 0, LastKnownScreenHeight;
		
		public Action<DateTime> OnSelectedDateChangedAction;

		int FragmentID, StartingDate = 1, NextMonthStartingDate = 1;
		DateTime CurrentDate, PreviousMonth, NextMonth;
		DateTime? SelectedDate;
		int StartingPosition, EndingPosition, EndingDate, PrevMonthEndingDate;

		Dictionary<int, CalendarDayCellViewHolder> CellViewHolderMap = new Dictionary<int, CalendarDayCellViewHolder>();
		Dictionary<string, Dictionary<string, List<Mobile.Core.Utilities.Calendar.CalendarAppointment>>> AppointmentMap;
		bool IsScreenHeightChangesVerified;

		public GridCalendarGridViewAdapter() {}

		public GridCalendarGridViewAdapter(
			int fragmentId,
			DateTime date,
			Dictionary<string, Dictionary<string, List<Mobile.Core.Utilities.Calendar.CalendarAppointment>>> dataMap = null,
			Action<DateTime> onSelectedDateChangedAction = null,
			DateTime? selectedDate = null)
		{
			FragmentID = fragmentId;
			OnSelectedDateChangedAction = onSelectedDateChangedAction;
			SelectedDate = selectedDate;

			SetData(date, dataMap, false);
		}

		/// <summary>
		/// The grid always has 42 cells, six weeks of seven days, including the spill-over days
		/// from the neighbouring months.
		/// </summary>
		public override int Count => 42;

		/// <summary>
		/// This returns null for positions whose holder has not been created and cached yet.
		/// </summary>
		public override CalendarDayCellViewHolder this[int position] => CellViewHolderMap.GetValueOrDefault(position);

		/// <summary>
		/// The id joins the year, month and position as decimal digits with no separator, so
		/// different month and position pairs can produce the same id. For example, month 1 with
		/// position 12 and month 11 with position 2 both give "...112".
		/// </summary>
		public override long GetItemId(int position) => long.Parse($"{CurrentDate.Year}{CurrentDate.Month}{position}");

		/// <summary>
		/// This rebinds every visible cell so the old and new selections are both redrawn.
		/// </summary>
		public void SetSelectedDate(DateTime selectedDate)
		{
			SelectedDate = selectedDate;
			NotifyDataSetChanged();
		}

		public void HighlightDate(DateTime highlightedDate)
		{
			// Only days in the current month map to a position. Days from the neighbouring months
			// are not covered, and nothing happens if no cached holder exists for the computed
			// position.
			var pos = StartingPosition + highlightedDate.Day - 1;
			if(CellViewHolderMap.TryGetValue(pos, out var holder))
				holder.PlayHighlightingEffect();
		}

		public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			bool isCurrentMonth = false, isSelectedDate = false, isToday = false;
			int year, month, day;

			// Holders are cached per grid position and reused across calls; only a holder built
			// after a positive cell height is known goes into the cache.
			if(!CellViewHolderMap.TryGetValue(position, out var cellHolder)) {
				// The screen-height check runs once per adapter instance. If the display height
				// differs from the last one recorded, the static size cache is cleared before a
				// cell is sized.
				if(!IsScreenHeightChangesVerified)
					VerifyScreenHeightChanges();

				// Cell height is static, so it is measured once from the first parent with a real
				// height and shared by every adapter until ClearCache resets it. The grid is six
				// rows high, and one pixel is taken off each row; a 600 px parent gives 600 / 6 -
				// 1 = 99 px per cell.
				if(CellViewHeight <= 0) {
					CellViewHeight = parent.Height / 6 - 1;

					// The small-screen decision depends on the measured height, so it only runs
					// once that height is positive.
					if(CellViewHeight > 0)
						DetermineScreenType();
				}
				
				cellHolder = new CalendarDayCellViewHolder(
					parent,
					CellViewHeight <= 0 ? 311/*When there's a header, the parent's height gets calculated incorrectly.*/ : CellViewHeight,
					dt => OnSelectedDateChangedAction?.Invoke(dt),
					IsSmallScreen);

				// While the height is still unknown, the holder is returned without caching it, so
				// a later GetView builds a new one sized from the real height.
				if(CellViewHeight <= 0)
					return cellHolder.View;//Create a new holder every time until the height can be obtained.
				else
					CellViewHolderMap.Add(position, cellHolder);
			}
			
			var today = DateTime.Today;
			// Positions before StartingPosition show the trailing days of the previous month,
			// counted back from its last day. With StartingPosition 3 and PrevMonthEndingDate 30,
			// positions 0, 1 and 2 show days 28, 29 and 30.
			if(position < StartingPosition) {
				year = PreviousMonth.Year;
				month = PreviousMonth.Month;
				day = PrevMonthEndingDate - (StartingPosition - position) + 1;
				isSelectedDate = SelectedDate?.Year == PreviousMonth.Year && SelectedDate?.Month == PreviousMonth.Month && SelectedDate?.Day == day;
				isToday = today.Year == PreviousMonth.Year && today.Month == PreviousMonth.Month && today.Day == day;
			}
			else if(position < EndingPosition) {
				year = CurrentDate.Year;
				month = CurrentDate.Month;
				day = position - StartingPosition + 1;
				isCurrentMonth = true;
				isSelectedDate = SelectedDate?.Year == CurrentDate.Year && SelectedDate?.Month == CurrentDate.Month && SelectedDate?.Day == day;
				isToday = today.Year == CurrentDate.Year && today.Month == CurrentDate.Month && today.Day == day;
			} else {
				year = NextMonth.Year;
				month = NextMonth.Month;
				day = position - EndingPosition + 1;
				isSelectedDate = SelectedDate?.Year == NextMonth.Year && SelectedDate?.Month == NextMonth.Month && SelectedDate?.Day == day;
				isToday = today.Year == NextMonth.Year && today.Month == NextMonth.Month && today.Day == day;
			}

			List<Mobile.Core.Utilities.Calendar.CalendarAppointment> allAppointments = null;
			if(AppointmentMap != null) {
				// Appointments are looked up by month and then by day. The month key joins the
				// year and month with no padding, so it must be built the same way by whoever
				// fills the map. For example, 2024 and 3 give "20243".
				var monthKey = $"{year}{month}";

				// A missing month or day leaves allAppointments null, and null is passed to the
				// cell as is.
				if(AppointmentMap.TryGetValue(monthKey, out var opm))
					opm?.TryGetValue($"{day}", out allAppointments);
			}

			cellHolder.SetData(year, month, day, allAppointments, isCurrentMonth, isSelectedDate, isToday);
			return cellHolder.View;
		}

		/// <summary>
		/// A cell counts as small when its measured height cannot fit the padding, margins and
		/// fonts added up from the dimension resources. The result is static and shared by all
		/// adapters.
		/// </summary>
		void DetermineScreenType()
		{
			var minTotalItemHeightDp = CalculateMinTotalItemHeightPx();
			var minTotalFontHeightPx = CalculateMinTotalFontHeightPx();

			var minTotalHeightPx = minTotalItemHeightDp + minTotalFontHeightPx;

			IsSmallScreen = CellViewHeight < minTotalHeightPx;
		}

		/// <summary>
		/// The static size cache survives beyond one adapter, so a change in screen height, such as
		/// after rotation, has to invalidate it here.
		/// </summary>
		void VerifyScreenHeightChanges()
		{
			var currentScreenHeight = Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels;

			if(LastKnownScreenHeight != currentScreenHeight) {
				ClearCache();
				LastKnownScreenHeight = currentScreenHeight;
			}

			IsScreenHeightChangesVerified = true;
		}

		/// <summary>
		/// This is the sum of the cell and date paddings, the task and more-tasks margins, and a 6
		/// dp buffer. The task top margin is counted twice on top of the buffered variant.
		/// </summary>
		float CalculateMinTotalItemHeightPx()
		{
			var context = Android.App.Application.Context;

			//padding
			var cellPaddingTop = context.Resources.GetDimension(Resource.Dimension.cal_cell_padding_top);
			var cellPaddingBottom = context.Resources.GetDimension(Resource.Dimension.cal_cell_padding_bottom);
			var datePaddingTop = context.Resources.GetDimension(Resource.Dimension.cal_cell_date_padding_top);
			var datePaddingBottom = context.Resources.GetDimension(Resource.Dimension.cal_cell_date_padding_bottom);
			var totalPaddingHeight = cellPaddingTop + cellPaddingBottom + datePaddingTop + datePaddingBottom;

			//margins
			var taskMarginTop = context.Resources.GetDimension(Resource.Dimension.cal_cell_task_margin_top_with_buffer) + context.Resources.GetDimension(Resource.Dimension.cal_cell_task_margin_top) * 2;//holder.taskContainer
			var moreTasksMarginTop = context.Resources.GetDimension(Resource.Dimension.cal_cell_more_tasks_margin_top);
			var totalMarginHeight = taskMarginTop + moreTasksMarginTop;

			//6 extra density pixels to accommodate for subpixel rounding
			var buffer = 6 * context.Resources.DisplayMetrics.Density;

			return totalPaddingHeight + totalMarginHeight + buffer;
		}

		/// <summary>
		/// This leaves room for one date line, three task lines and one more-tasks line.
		/// </summary>
		float CalculateMinTotalFontHeightPx()
		{
			var context = Android.App.Application.Context;

			//font heights
			var dateTextHeight = context.Resources.GetDimension(Resource.Dimension.cal_cell_date_text);
			var taskTextHeight = context.Resources.GetDimension(Resource.Dimension.cal_cell_task_text) * 3;
			var moreTasksTextHeight = context.Resources.GetDimension(Resource.Dimension.cal_cell_more_tasks_text);
			return dateTextHeight + taskTextHeight + moreTasksTextHeight;
		}

		/// <summary>
		/// Resetting the height to 0 makes the next GetView measure the parent again and recompute
		/// IsSmallScreen.
		/// </summary>
		public static void ClearCache()
		{
			IsSmallScreen = false;
			CellViewHeight = 0;
			LastKnownScreenHeight = 0;
		}
	}
}

namespace System
{
	public static class DateTimeExtensions
	{
		/// <summary>
		/// The year is removed from the locale's short date and any trailing '/' is trimmed. For
		/// example, "3/14/2024" becomes "3/14". In formats where the year does not come last,
		/// another separator may be left behind.
		/// </summary>
		public static String ToMonthAndDate(this DateTime dateTime) => dateTime.ToShortDateString().Replace(dateTime.Year.ToString(), String.Empty).TrimEnd('/');
	}
}

namespace Android.Text
{
	public class HtmlCompat
	{
		public static ISpanned FromHtml(string source, [Android.Runtime.GeneratedEnum] FromHtmlOptions flags)
		{
			// The overload that takes flags exists only from API 24 on. Older versions ignore the
			// flags.
			if((int)Build.VERSION.SdkInt >= 24)
				return Html.FromHtml(source, flags);

			return Html.FromHtml(source);
		}
	}
}

namespace Android.Views
{
    public static class ViewExtensions
    {
        /// <summary>
        /// A method for setting view's child textview text.
        /// </summary>
        /// <returns>The textview</returns>
        /// <param name="view">The view</param>
        /// <param name="id">The id of the textview</param>
        /// <param name="text">The text</param>
        public static TextView SetChildTextView(this View view, int id, string text, Color? textcolor = null, GravityFlags? gravity = null)
        {
            var textview = view.FindViewById<TextView>(id);
            textview.Text = text;

            if (textcolor.HasValue)
                textview.SetTextColor(textcolor.Value);

            if (gravity.HasValue)
                textview.Gravity = gravity.Value;

            return textview;
        }

        /// <summary>
        /// A method for setting view's child textview text and hiding it if it's empty.
        /// </summary>
        /// <returns>The textview</returns>
        /// <param name="view">The view</param>
        /// <param name="id">The id of the textview</param>
        /// <param name="text">The text</param>
        public static TextView SetOrHideChildTextView(this View view, int id, string text)
        {
            var textview = view.FindViewById<TextView>(id);
            textview.Text = text;

            if (string.IsNullOrEmpty(text))
                textview.Hide();
            else
                textview.Show();

            return textview;
        }

        /// <summary>
        /// The group itself is yielded first, then its descendants depth-first. Nested groups are
        /// yielded too, and null children are skipped.
        /// </summary>
        public static IEnumerable<View> GetAllChildren(this ViewGroup viewGroup)
        {
            yield return viewGroup;
            foreach (var child in Enumerable.Range(0, viewGroup.ChildCount).Select(viewGroup.GetChildAt))
            {
                if (child is ViewGroup group)
                {
                    foreach (var item in group.GetAllChildren())
                        yield return item;
                }
                else if (child != null)
                    yield return child;
            }
        }

        /// <summary>
        /// A basic extension method for making a view visible.
        /// </summary>
        /// <returns>The view.</returns>
        /// <param name="view">The view</param>
        public static View Show(this View view) => view.Visible(true);
        /// <summary>
        /// A basic extension method for making a view hidden.
        /// </summary>
        /// <returns>The view.</returns>
        /// <param name="view">The view</param>
        public static View Hide(this View view) => view.Visible(false);
        /// <summary>
        /// Invisible keeps the layout space the view takes up, whereas Hide uses Gone, which
        /// removes it from layout.
        /// </summary>
        public static View Invisible(this View view, bool isInVisible = true)
        {
            if (isInVisible)
                view.Visibility = ViewStates.Invisible;
            else
                view.Visibility = ViewStates.Visible;
            return view;
        }
        /// <summary>
        /// A basic extension method for making a view visible or hidden.
        /// </summary>
        /// <returns>The view.</returns>
        /// <param name="view">The view</param>
        /// <param name="isVisible">visible if set to <c>true</c> then the view is made visible, otherwise hidden.</param>
        public static View Visible(this View view, bool isVisible = true)
        {
            if (isVisible)
                view.Visibility = ViewStates.Visible;
            else
                view.Visibility = ViewStates.Gone;
            return view;
        }

        /// <summary>
        /// Enables the interaction.
        /// </summary>
        /// <param name="view">The base view.</param>
        /// <param name="enabled">Whether or not the interactions are enabled.</param>
        /// <param name="disabledOpacity">Disabled opacity. Enabled will always equal 1</param>
        public static void SetEnableInteraction(this View view, bool enabled, float disabledOpacity = 0.3f)
        {
            view.Enabled = enabled;
            view.Enable(enabled, disabledOpacity);
        }

        /// <summary>
        /// Enable the specified view and enabled, disabledOpacity and those views (children views) if it is a viewgroup
        /// </summary>
        /// <param name="views">The base view</param>
        /// <param name="enabled">Enabled/Disabled views</param>
        /// <param name="disabledOpacity">Disabled opacity.</param>
        public static void Enable(this View view, bool enabled, float disabledOpacity)
        {
            var opacity = enabled ? 1f : disabledOpacity;
            view.Enabled = enabled;
            if (view is ViewGroup)
            {
                var viewGroup = view as ViewGroup;
                for (int i = 0; i < viewGroup.ChildCount; i++)
                {
                    viewGroup.GetChildAt(i).Enable(enabled, disabledOpacity);
                }
            }
            else
            {
                view.Alpha = opacity;
            }
        }

        /// <summary>
        /// Finds the inner view by identifier
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="viewOuterId">The view outer identifier.</param>
        /// <param name="viewInnerId">The view inner identifier.</param>
        public static T FindInnerViewById<T>(this View view, int viewOuterId, int viewInnerId) where T : View
        {
            var outerView = view.FindViewById(viewOuterId);

            if (outerView == null)
                return null;

            return outerView.FindViewById<T>(viewInnerId);
        }
        /// <summary>
        /// Extension method for setting click handler on any view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="action">The action you want to execute on click.</param>
        public static View AddClickHandler(this View view, Action action, int delayMs = 1000)
        {
            view.SetOnClickListener(new Mobile.Core.Common.Droid.Listeners.ViewOnClickListener(action, delayMs));
            view.Clickable = true;
            return view;
        }

        /// <summary>
        /// Extension method for setting long click handler on any view.
        /// </summary>
        /// <param name="view">The base view.</param>
        /// <param name="action">The action you want to execute on click.</param>
        public static View AddLongClickHandler(this View view, Action action)
        {
            view.SetOnLongClickListener(new Mobile.Core.Common.Droid.Listeners.ViewOnLongClickListener(action));
            view.LongClickable = true;
            return view;
        }
        /// <summary>
        /// Extension method for shaking the given view.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="durationInMs">The duration of the shake.</param>
        /// <param name="numTimesToRepeatAnim">Number of times to repeat anim.</param>
        public static View Shake(this View view, int durationInMs = 500, int numTimesToRepeatAnim = 7)
        {
            TranslateAnimation shake = new TranslateAnimation(0f, 10f, 0f, 0f)
            {
                Duration = durationInMs,
                Interpolator = new CycleInterpolator(numTimesToRepeatAnim)
            };
            // Animations must start on the UI thread, so calls from other threads are posted to
            // the main looper.
            if (Looper.MainLooper.Thread.Equals(Thread.CurrentThread))
            {
                view.StartAnimation(shake);
            }
            else
            {
                using (var handler = new Handler(Looper.MainLooper))
                {
                    handler.Post(() => view.StartAnimation(shake));
                }
            }
            return view;
        }
    }
}

namespace Android.Widget
{
	public static class TextViewExtensions
	{
		/// <summary>
		/// Bolds all text in the TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		public static TextView Bold(this TextView view)
		{
			return view.Bold(view.Text);
		}

		/// <summary>
		/// Extension method for bolding a text in a TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		/// <param name="boldedText">The text to bold.</param>
		public static TextView Bold(this TextView view, string boldedText)
		{
			return view.Bold(boldedText, StringComparison.CurrentCulture);
		}

		/// <summary>
		/// Extension method for bolding a text in a TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		/// <param name="boldedText">The text to bold.</param>
		public static TextView Bold(this TextView view, string boldedText, StringComparison stringComparison)
		{
			string textToBeBolded = view.Text;
			int boldStartingPosition = textToBeBolded.IndexOf(boldedText, stringComparison);
			if (boldStartingPosition > -1)
			{
				var bolded = new SpannableStringBuilder(textToBeBolded);
				bolded.SetSpan(
					new StyleSpan(Android.Graphics.TypefaceStyle.Bold),
					boldStartingPosition,
					boldStartingPosition + boldedText.Length,
					SpanTypes.ExclusiveExclusive);
				view.TextFormatted = bolded;
			}

			return view;
		}

		/// <summary>
		/// Extension method for italicizing a text in a TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		/// <param name="italicText">The text to italicize.</param>
		public static TextView Italic(this TextView view, string italicText, StringComparison stringComparison)
		{
			string textToBeItalicized = view.Text;
			int italicsStartingPosition = textToBeItalicized.IndexOf(italicText, stringComparison);
			if (italicsStartingPosition > -1)
			{
				var bolded = new SpannableStringBuilder(textToBeItalicized);
				bolded.SetSpan(
					new StyleSpan(Android.Graphics.TypefaceStyle.Italic),
					italicsStartingPosition,
					italicsStartingPosition + italicText.Length,
					SpanTypes.ExclusiveExclusive);
				view.TextFormatted = bolded;
			}

			return view;
		}

		/// <summary>
		/// Extension method for bolding an array of text in a TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		/// <param name="boldedText">The text to bold.</param>
		public static TextView Bolds(this TextView view, string[] boldedText, StringComparison stringComparison = StringComparison.CurrentCulture)
		{
			string textToBeBolded = view.Text;
			var bolded = new SpannableStringBuilder(textToBeBolded);
			// Every match is searched in the original text and the spans pile up on one builder,
			// but only the first occurrence of each string is styled. The text is reassigned even
			// if nothing matched.
			foreach (string text in boldedText)
			{
				int boldStartingPosition = textToBeBolded.IndexOf(text, stringComparison);
				if (boldStartingPosition > -1)
				{
					bolded.SetSpan(
						new StyleSpan(Android.Graphics.TypefaceStyle.Bold),
						boldStartingPosition,
						boldStartingPosition + text.Length,
						SpanTypes.ExclusiveExclusive);
				}
			}

			view.TextFormatted = bolded;
			return view;
		}

		/// <summary>
		/// Extension method for bolding the first characters until the first space into a TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		/// <param name="boldedText">The text to add and bold.</param>
		public static TextView AddBoldedHeader(this TextView view, string boldedText)
		{
			// Nothing is added when the current text is empty. Bolding finds the first occurrence,
			// which is the prefix just added.
			if (!view.Text.IsEmpty())
			{
				view.Text = boldedText + " " + view.Text;
				view.Bold(boldedText);
			}
			return view;
		}

		/// <summary>
		/// Extension method for italicizing the first characters until the first space into a TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		/// <param name="italicText">The text to add and italicize.</param>
		public static TextView AddItalicHeader(this TextView view, string italicText)
		{
			if (!view.Text.IsEmpty())
			{
				view.Text = italicText + " " + view.Text;
				view.Italic(italicText, StringComparison.CurrentCulture);
			}
			return view;
		}

		/// <summary>
		/// Extension method for colors a text in a TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		/// <param name="textColored">The text to color.</param>
		/// <param name="color">The color used for the highlight.</param>
		public static TextView MultiColor(this TextView view, string textColored, Color color, StringComparison stringComparison = StringComparison.CurrentCulture)
		{
			var textToBeColored = view.Text;
			var coloredStartingPosition = textToBeColored.IndexOf(textColored, stringComparison);
			if (coloredStartingPosition > -1)
			{
				var colored = new SpannableStringBuilder(textToBeColored);
				colored.SetSpan(
					new ForegroundColorSpan(color),
					coloredStartingPosition,
					coloredStartingPosition + textColored.Length,
					0);
				view.TextFormatted = colored;
			}

			return view;
		}

		/// <summary>
		/// Sets the text or hides the text view if its text is empty
		/// </summary>
		/// <returns>The or hide text.</returns>
		/// <param name="view">View.</param>
		/// <param name="text">Text.</param>
		public static TextView SetOrHideText(this TextView view, string text)
		{
			view.Text = text;
			if (text.IsEmpty())
				view.Hide();
			else
				view.Show();
			return view;
		}

		/// <summary>
		/// Extension method for coloring a text in a TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		/// <param name="textToColor">The text to color.</param>
		/// <param name="color">The color used for the highlight.</param>
		public static TextView Color(this TextView view, string textToColor, Color color)
		{
			return view.Color(textToColor, color, StringComparison.CurrentCulture);
		}

		/// <summary>
		/// Extension method for coloring a text in a TextView.
		/// </summary>
		/// <returns>The TextView.</returns>
		/// <param name="view">The base TextView.</param>
		/// <param name="textToColor">The text to color.</param>
		/// <param name="color">The color used for the highlight.</param>
		public static TextView Color(this TextView view, string textToColor, Color color, StringComparison stringComparison)
		{
			string textToBeColor = view.Text;
			int colorStartingPosition = textToBeColor.IndexOf(textToColor, stringComparison);
			if (colorStartingPosition > -1)
			{
				var coloredText = new SpannableStringBuilder(textToBeColor);
				coloredText.SetSpan(
					new ForegroundColorSpan(color),
					colorStartingPosition,
					colorStartingPosition + textToColor.Length,
					SpanTypes.ExclusiveExclusive);
				view.TextFormatted = coloredText;
			}

			return view;
		}

		/// <summary>
		/// Extension method for underlining text in a TextView.
		/// </summary>
		/// <param name="view"></param>
		public static TextView Underline(this TextView view)
		{
			// This replaces all paint flags instead of adding one, so any other flags such as
			// strike-through are cleared.
			view.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
			return view;
		}

		/// <summary>
		/// Extension method for removing underlining in a TextView.
		/// </summary>
		/// <param name="view"></param>
		public static TextView RemoveUnderline(this TextView view)
		{
			view.PaintFlags = view.PaintFlags & ~Android.Graphics.PaintFlags.UnderlineText;
			return view;
		}

		/// <summary>
		/// Extension method for applying a string through a TextView.
		/// </summary>
		/// <param name="view"></param>
		public static TextView Strikethrough(this TextView view)
		{
			// This also replaces every paint flag, which drops an underline or other flags already
			// set.
			view.PaintFlags = Android.Graphics.PaintFlags.StrikeThruText;
			return view;
		}

		/// <summary>
		/// Extension method for stopping the strikethrough on a TextView.
		/// </summary>
		/// <param name="view"></param>
		public static TextView RemoveStrikethrough(this TextView view)
		{
			view.PaintFlags = view.PaintFlags & ~Android.Graphics.PaintFlags.StrikeThruText;
			return view;
		}

		public static void AddLinkedText(this TextView textView, Mobile.Core.Utilities.LinkedText linkedText, Color linkColor)
		{
			if (linkedText == null) return;
			// Highlights and actions are paired by index, and any extras in the longer list are
			// dropped. A duplicate highlight makes ToDictionary throw.
			var actionsDictionary = linkedText.Highlights.Zip(linkedText.Actions, (s, a) => new { s, a }).ToDictionary(item => item.s, item => item.a);
			textView.Text = linkedText.Text;
			// A transparent highlight stops the span flashing a background colour when it is
			// tapped.
			textView.SetHighlightColor(Android.Graphics.Color.Transparent);
			AddClickableSpans(textView, actionsDictionary, linkColor);
		}

		public static void AddViewholderEllipsizableLinkedText(this TextView textView, string text, string linkText, int linesToCollapse, Action clickAction, Color linkColor)
		{
			Action action = () => textView.AddEllipsizableLinkedText(text, linkText, linesToCollapse, clickAction, linkColor);
			// Line measuring needs the view's width. When the width is still 0 because layout has
			// not run yet, the work is deferred to after layout by posting it to the view.
			if (textView.Width == 0)
			{
				textView.Post(new Java.Lang.Runnable(() => action.Invoke()));
			}
			else
				action.Invoke();
		}

		public static void AddEllipsizableLinkedText(this TextView textView, string text, string linkText, int linesToCollapse, Action clickAction, Color linkColor)
		{
			if (text?.Length > 0)
			{
				var totalLineCount = textView.CalculateLinesForText(text);
				// Text that fits within the allowed lines is set plain, with no link.
				if (linesToCollapse >= totalLineCount)
				{
					textView.SetText(text, TextView.BufferType.Normal);
				}
				else
				{
					string ellipsizingLinkText = "... " + linkText;
					System.Func<string, string> withEllipsizingStrGenerator = (s) => s + ellipsizingLinkText;
					// This is the longest prefix that still fits once the "... " and link text are
					// appended.
					var endIndex = textView.GetTextLengthWithGenerator(text, linesToCollapse, withEllipsizingStrGenerator);
					var linkedText = new Mobile.Core.Utilities.LinkedText(text.Substring(0, endIndex) + ellipsizingLinkText, linkText, clickAction);
					textView.AddLinkedText(linkedText, linkColor);
				}
			}
		}

		public static void AddClickableSpan(this TextView textView, string text, string link, Action<View> clickAction)
		{
			var content = new SpannableString(text);
			var clickableSpan = new Mobile.Core.Common.Droid.Utility.TextViewUtil.CustomClickableSpan(clickAction);
			// The link must appear in text. If it does not, IndexOf returns -1 and the span range
			// is invalid.
			var end = text.IndexOf(link, StringComparison.Ordinal) + link.Length;
			content.SetSpan(clickableSpan, text.IndexOf(link, StringComparison.Ordinal), end, SpanTypes.ExclusiveExclusive);
			textView.TextFormatted = content;
			textView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
		}

		public static void AddClickableSpans(this TextView textView, Dictionary<string, Action> linksAndActions, Color linkColor)
		{
			var actionsDictionary = new Dictionary<string, Action<View>>();
			foreach (var item in linksAndActions)
			{
				actionsDictionary.Add(item.Key, v => item.Value.Invoke());
			}
			// A new Color instance is used so the link colour is not changed when the text is set.
			var linksColor = new Color(linkColor);//I need a different instance, otherwise setting text would assign an incorrect color to the new span.
			textView.AddClickableSpans(actionsDictionary);
			textView.SetLinkTextColor(linksColor);
		}

		public static void AddClickableSpans(this TextView textView, Dictionary<string, Action<View>> linksAndActions)
		{
			string text = textView.Text;
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			var content = new SpannableString(text);
			foreach (var item in linksAndActions)
			{
				var clickableSpan = new Mobile.Core.Common.Droid.Utility.TextViewUtil.CustomClickableSpan(item.Value);
				// Only the first ordinal occurrence of each key is linked. A key missing from the
				// text gives a start of -1.
				var end = text.IndexOf(item.Key, StringComparison.Ordinal) + item.Key.Length;
				content.SetSpan(clickableSpan, text.IndexOf(item.Key, StringComparison.Ordinal), end, SpanTypes.ExclusiveExclusive);
			}
			textView.TextFormatted = content;
			textView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
		}

		/// <summary>
		/// The line count is measured off-screen with a StaticLayout that copies the view's width,
		/// typeface, spacing, break strategy and MaxLines. Because of MaxLines, the result can
		/// never exceed the view's line limit.
		/// </summary>
		public static int CalculateLinesForText(this TextView textView, string text)
		{
			// The text size is padded by half of the extra line height, to estimate lines more
			// cautiously than the raw text size would.
			var lineSpacingPadding = (textView.LineHeight - textView.TextSize) / 2;
			var textSizeWithPadding = textView.TextSize + lineSpacingPadding;

			var textPaint = new TextPaint();
			textPaint.SetTypeface(textView.Typeface);
			textPaint.TextSize = textSizeWithPadding;

			var backingTextView = new Java.Lang.String(text);
			var staticLayout = StaticLayout.Builder.Obtain(backingTextView, 0, text.Length, textPaint, textView.Width);
			staticLayout.SetAlignment(Android.Text.Layout.Alignment.AlignNormal);
			staticLayout.SetMaxLines(textView.MaxLines);
			staticLayout.SetBreakStrategy(textView.BreakStrategy);
			staticLayout.SetLineSpacing(textView.LineSpacingExtra, textView.LineSpacingMultiplier);
			var finalString = staticLayout.Build();
			return finalString.LineCount;
		}

		public static int GetTextLengthWithGenerator(this TextView textView, string text, int linesToCollapse, System.Func<string, string> generator)
		{
			int endIndex = 0;
			// Each prefix length is measured in turn, and the loop stops at the first one that
			// overflows. That costs one layout per character, and the result is 0 if even one
			// character overflows.
			for (int i = 1; i < text.Length; i++)
			{
				string bufferString = generator(text.Substring(0, i));
				int bufferLineCount = textView.CalculateLinesForText(bufferString);
				if (bufferLineCount > linesToCollapse)
				{
					break;
				}
				else
				{
					endIndex = i;
					continue;
				}
			}
			return endIndex;
		}
	}
}

namespace Mobile.Core.Common.Droid
{
    public abstract class BaseSearchAdapter : BaseCoreListAdapter<ISearchModel>
    {
        protected BaseSearchAdapter(Android.Content.Context context) : base(context)
        {
        }

        private IList<ISearchModel> SearchList;
        public string SearchTerm { get; private set; }

        public void SetSearchList(IList<ISearchModel> SearchList)
        {
            this.SearchList = SearchList;
        }

        /// <summary>
        /// An empty or null query returns no results rather than the full list. Matching is a
        /// case-insensitive substring test against any non-null search term.
        /// </summary>
        public virtual IEnumerable<ISearchModel> SearchFunc(string query)
        {
            if (!string.IsNullOrEmpty(query))
            {
                return SearchList.Where(x => x.SearchTerms.Any(s => s?.Contains(query, StringComparison.InvariantCultureIgnoreCase) ?? false));
            }

            return new List<ISearchModel>();
        }

        public virtual IEnumerable<ISearchModel> SetSearchTermsAndSearch(string query)
        {
            SearchTerm = query;
            // The stored SearchTerm keeps the untrimmed query, while matching uses the trimmed
            // one. A null query throws here.
            var filtered = SearchFunc(query.Trim());
            // Results keep the source list's order. The filter is lazy, so it runs again each time
            // the returned sequence is enumerated.
            SetItemsWithoutSorting(filtered);
            NotifyDataSetChanged();
            return filtered;
        }
    }
}
