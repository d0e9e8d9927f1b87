/*
 * Wraps one inflated calendar day cell, either the normal layout or the small-screen one, and
 * refills it for a given day through SetData. Each fill sets the two-digit date, the cell and date
 * styling, up to three appointment strips (two on small screens) and a "+N" overflow label.
 * Tapping the cell passes the last stored Year, Month and Date to the callback. A selected day or
 * today gets a circular date background and padding; when a later SetData no longer needs that,
 * the cell is re-inflated, so View then refers to a new view object.
 */
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Mobile.Core.Common.Droid.Listeners;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Utilities.Calendar;

namespace Mobile.Core.Common.Droid.Views
{
    public class CalendarDayCellViewHolder
    {
        /// <summary>
        /// Static, so one color cache keyed by hex string is shared by every holder.
        /// </summary>
        private static Dictionary<string, ColorStateList> ColorStateListMap = new Dictionary<string, ColorStateList>();
        
        /// <summary>
        /// Set once circle styling has been applied, so that a later plain day knows to undo it.
        /// </summary>
        private bool IsDirty = false;
        private ViewGroup Parent;
        private bool IsSmallScreen = false;
        private Action<DateTime> OnSelectedDateChangedAction;
        
        private int Year;
        private int Month;
        private int Date;

        public ConstraintLayout View { get; private set; }
        public TextView DateTextView { get; private set; }
        public TextView Task1TextView { get; private set; }
        public TextView Task2TextView { get; private set; }
        public TextView Task3TextView { get; private set; }
        public TextView MoreTextView { get; private set; }

        public CalendarDayCellViewHolder(ViewGroup parent, int cellViewHeight = 0, Action<DateTime> onSelectedDateChangedAction = null, bool isSmallScreen = false)
        {
            Parent = parent;
            IsSmallScreen = isSmallScreen;
            // cellViewHeight sets the height only on the first inflation; later inflations keep
            // the previous view's height.
            InflateCellView(cellViewHeight);
            OnSelectedDateChangedAction = onSelectedDateChangedAction;
        }

        public void SetData(int year, int month, int date,
            List<CalendarAppointment> appointments, bool isCurrentMonth, bool isSelectedDay, bool isToday)
        {
            Year = year;
            Month = month;
            Date = date;
            SetCellStyle(isCurrentMonth, isToday, isSelectedDay);
            // Pads to two digits, so 5 becomes "05".
            DateTextView.Text = date.ToString("D2");
            SetTasks(appointments);
        }

        public void PlayHighlightingEffect()
        {
            View.Shake(500, 7);
        }
        private void InflateCellView(int cellViewHeight = 0)
        {
            // The layout choice follows IsSmallScreen, and the layout's root is cast to
            // ConstraintLayout below.
            var view = LayoutInflater.From(Parent?.Context)
                ?.Inflate(IsSmallScreen ? Resource.Layout.calendar_day_cell_sm : Resource.Layout.calendar_day_cell, Parent, false);
            // On the first call View is null, so cellViewHeight is used; on re-inflation the old
            // cell's height carries over.
            view.LayoutParameters.Height = View?.LayoutParameters?.Height ?? cellViewHeight;
            View = (ConstraintLayout)view;
            
            DateTextView = view.FindViewById<TextView>(Resource.Id.date);
            Task1TextView = view.FindViewById<TextView>(Resource.Id.task1);
            Task2TextView = view.FindViewById<TextView>(Resource.Id.task2);
            // The small layout has no third strip, so Task3TextView stays null there, hence the
            // null-conditional Hide in SetTasks.
            if (!IsSmallScreen)
            {
                Task3TextView = view.FindViewById<TextView>(Resource.Id.task3);
            }
            MoreTextView = view.FindViewById<TextView>(Resource.Id.moreTasks);
            view.SetOnClickListener(new ViewOnClickListener(() =>
            {
                // Fields are read at tap time, so the date reflects the latest SetData.
                OnSelectedDateChangedAction?.Invoke(new DateTime(Year, Month, Date));
            }));
        }

        private void SetTasks(List<CalendarAppointment> appointments)
        {
            // Everything is hidden first because the holder is reused for different days.
            Task1TextView.Hide();
            Task2TextView.Hide();
            Task3TextView?.Hide();
            MoreTextView.Hide();
            if (appointments.IsEnumerableNullOrEmpty())
            {
                return;
            }

            for (var index = 0; index < appointments.Count; index++)
            {
                var appointment = appointments[index];
                ColorStateList colorList = null;
                // Caches a ColorStateList the first time a hex color is seen; empty colors are
                // skipped.
                if (!appointment.Color.IsEmpty() && !ColorStateListMap.TryGetValue(appointment.Color, out colorList))
                {
                    colorList = ColorStateList.ValueOf(appointment.Color.ColorFromHex());
                    ColorStateListMap.Add(appointment.Color, colorList);
                }

                // Example: with 5 appointments on a normal screen, indexes 0 to 2 fill strips and
                // index 3 shows "+ 2" and stops. On a small screen with 4 appointments, index 2
                // skips its guarded case and shows "+ 2".
                switch (index)
                {
                    case 0:
                        Task1TextView.Text = appointment.Title;
                        SetTaskViewColor(Task1TextView, appointment.Color);
                        Task1TextView.Show();
                        break;
                    case 1:
                        Task2TextView.Text = appointment.Title;
                        SetTaskViewColor(Task2TextView, appointment.Color);
                        Task2TextView.Show();
                        break;
                    case 2 when !IsSmallScreen:
                        Task3TextView.Text = appointment.Title;
                        SetTaskViewColor(Task3TextView, appointment.Color);
                        Task3TextView.Show();
                        break;
                    default:
                        MoreTextView.Text = $"+ {appointments.Count - (IsSmallScreen ? 2 : 3)}";
                        MoreTextView.Show();
                        return;
                }
            }
        }

        private void SetTaskViewColor(TextView view, string hexColor)
        {
            ((GradientDrawable)((LayerDrawable)view.Background).FindDrawableByLayerId(Resource.Id.strip)).SetColor(ColorStateList.ValueOf(hexColor.ColorFromHex()));
        }

        private void SetCellStyle(bool isCurrentMonth, bool isToday, bool isSelectedDay)
        {
            var context = View.Context;
            // The selected day gets solid blue with white text. Today gets light blue with blue
            // text. When a day is both, the selected style wins.
            if ((isSelectedDay) || (isToday))
            {
                var shape = new GradientDrawable();
                shape.SetShape(ShapeType.Oval);
                shape.SetColor((int)ColorUtil.ColorFromResId(context, isSelectedDay ? Resource.Color.inProgressBlue : Resource.Color.inProgressBlueLight));
                DateTextView.Background = shape;
                DateTextView.SetTextColor(ColorUtil.ColorFromResId(context, isSelectedDay ? Resource.Color.standardWhite : Resource.Color.inProgressBlue));
                var density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;
                float paddingStart, paddingEnd, paddingTop, paddingBottom;
                if (IsSmallScreen)
                {
                    // The dimension in pixels is divided by display density and then truncated by
                    // the int casts, for example 12 px at density 3.0 gives 4.
                    paddingStart = context.Resources.GetDimension(Resource.Dimension.cal_cell_sm_date_padding_start) / density;
                    paddingEnd = context.Resources.GetDimension(Resource.Dimension.cal_cell_sm_date_padding_end) / density;
                    paddingTop = context.Resources.GetDimension(Resource.Dimension.cal_cell_sm_date_padding_top) / density;
                    paddingBottom = context.Resources.GetDimension(Resource.Dimension.cal_cell_sm_date_padding_bottom) / density;
                }
                else
                {
                    paddingStart = context.Resources.GetDimension(Resource.Dimension.cal_cell_date_padding_start) / density;
                    paddingEnd = context.Resources.GetDimension(Resource.Dimension.cal_cell_date_padding_end) / density;
                    paddingTop = context.Resources.GetDimension(Resource.Dimension.cal_cell_date_padding_top) / density;
                    paddingBottom = context.Resources.GetDimension(Resource.Dimension.cal_cell_date_padding_bottom) / density;
                }
                DateTextView.SetPadding((int)paddingStart, (int)paddingTop, (int)paddingEnd, (int)paddingBottom);
                IsDirty = true;
            }
            else if (IsDirty)
            {
                // Re-inflation replaces View and every child reference, which removes the circle
                // background and padding.
                InflateCellView();
                IsDirty = false;
            }

            var rect = new GradientDrawable();
            rect.SetShape(ShapeType.Rectangle);
            // Current-month days get a white fill, other days grey, each with a 1 px grey border.
            rect.SetColor(ColorUtil.ColorFromResId(context, isCurrentMonth ? Resource.Color.standardWhite : Resource.Color.matGrey200));
            rect.SetStroke(1, ColorUtil.ColorFromResId(context, Resource.Color.matGrey400));
            View.Background = rect;
        }
        
    }
}
