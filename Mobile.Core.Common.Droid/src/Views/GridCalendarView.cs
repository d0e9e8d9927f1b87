/*
 * Shows a month calendar as a three-page ViewPager2, where pages 0, 1 and 2 hold the months
 * before, at and after CurrentDate, with arrow buttons, a month title and a localized weekday
 * header. When a swipe settles on an edge page, CurrentDate moves one month and the pager snaps
 * back to page 1 so the pages can be refilled. The exception is MinDate's or MaxDate's month:
 * there the pager rests on page 0 or 2 and that arrow is disabled. Bounds, a starting date and a
 * date-changed callback must be set before Init creates the adapter. SetData supplies the
 * appointment map that every page fill passes on.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Widget;
using Mobile.Core.Common.Droid.Adapters;
using Mobile.Core.Common.Droid.Listeners;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Utilities.Calendar;
using System;
using System.Collections.Generic;
using System.Globalization;
using static Android.Views.View;

namespace Mobile.Core.Common.Droid.Views
{
    public partial class GridCalendarView : ConstraintLayout
    {
        /// <summary>
        /// Like MinDate, this must be set before Init, because the setter throws once Adapter
        /// exists. The time of day is dropped.
        /// </summary>
        public DateTime MaxDate
        {
            get => _maxDate;
            set
            {
                if (Adapter != null)
                {
                    throw new Exception($"Max Date cannot be changed after initialising the {nameof(GridCalendarView)}.");
                }
                _maxDate = value.Date;
            }
        }

        public DateTime MinDate
        {
            get => _minDate;
            set
            {
                if (Adapter != null)
                {
                    throw new Exception($"Min Date cannot be changed after initialising the {nameof(GridCalendarView)}.");
                }
                _minDate = value.Date;
            }
        }

        public GridCalenderViewPagerAdapter Adapter { get; private set; }
        public DateTime CurrentDate { get; private set; } = DateTime.Now.Date;

        /// <summary>
        /// The defaults lie at the extremes of DateTime, so no current month matches either bound
        /// and both arrows stay usable until MinDate and MaxDate are set.
        /// </summary>
        private DateTime _maxDate = DateTime.MinValue.Date;
        private DateTime _minDate = DateTime.MaxValue.Date;
        private CultureInfo CultureInfo = CultureInfo.CurrentCulture;
        private TextInfo TextInfo = CultureInfo.CurrentCulture.TextInfo;

        private ViewPager2 MonthViewPager;
        private TextView MonthNameTV;
        private ImageView PrevMonthBtn;
        private ImageView NextMonthBtn;
        /// <summary>
        /// Handed to every page's SetData; it stays null until SetData is called.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<CalendarAppointment>>> AppointmentsMap;
        private DateTime PrevDate;
        private DateTime NextDate;
        private Action<DateTime> CachedOnSelectedDateChangedAction;
        /// <summary>
        /// Starts true, so the first matching page-selected callback only unlocks it (see the
        /// callback in Init).
        /// </summary>
        private volatile bool IsOnPageSelectionExecutionLocked = true;
        private volatile bool IsPrevBtnEnabled = true;
        private volatile bool IsNextBtnEnabled = true;
        /// <summary>
        /// Page index of the month in CurrentDate: normally 1, or 0 or 2 when resting on the min or
        /// max month.
        /// </summary>
        private int SelectedPosition = 1;

        private CalendarMonthPageFragment SelectedPageFragment => Adapter?.PageFragment(SelectedPosition);
        private CalendarMonthPageFragment PrevPageFragment => SelectedPosition > 0 ? Adapter?.PageFragment(SelectedPosition - 1) : null;
        /// <summary>
        /// These neighbour accessors return null at the pager's ends, so page 0 has no previous
        /// page to fill and page 2 has no next one.
        /// </summary>
        private CalendarMonthPageFragment NextPageFragment => SelectedPosition < 2 ? Adapter?.PageFragment(SelectedPosition + 1) : null;

        public GridCalendarView(Context context) : base(context)
        {
            InflateView(context);
        }

        public GridCalendarView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InflateView(context);
        }

        public GridCalendarView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InflateView(context);
        }

        public GridCalendarView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InflateView(context);
        }

        private void InflateView(Context context)
        {
            // Inflates the layout into this view, which is why Init can later find the pager,
            // title, arrows and weekday labels with FindViewById.
            Inflate(context, Resource.Layout.calendar_month_layout, this);
        }

        public void Init(FragmentActivity activity)
        {
            Init(activity.SupportFragmentManager, activity.Lifecycle);
        }

        public void Init(Fragment fragment)
        {
            Init(fragment.ChildFragmentManager, fragment.Lifecycle);
        }

        /// <summary>
        /// Must run before the paging methods do anything. It creates the adapter with any callback
        /// cached by SetOnSelectedDateChangedAction, decides the starting page and fills the pages
        /// around CurrentDate.
        /// </summary>
        public void Init(FragmentManager fragmentManager, Lifecycle lifecycle)
        {
            MonthViewPager = FindViewById<ViewPager2>(Resource.Id.viewPager);
            MonthNameTV = FindViewById<TextView>(Resource.Id.monthName);
            PrevMonthBtn = FindViewById<ImageView>(Resource.Id.prevMonthBtn);
            NextMonthBtn = FindViewById<ImageView>(Resource.Id.nxtMonthBtn);
            // The arrows change SelectedPosition before the animated move, and the settle handler
            // below then shifts CurrentDate and resets the position. Taps on a disabled arrow do
            // nothing.
            PrevMonthBtn.SetOnClickListener(new ViewOnClickListener(() =>
            {
                if (IsPrevBtnEnabled)
                {
                    MonthViewPager.SetCurrentItem(--SelectedPosition, true);
                }
            }));
            NextMonthBtn.SetOnClickListener(new ViewOnClickListener(() =>
            {
                if (IsNextBtnEnabled)
                {
                    MonthViewPager.SetCurrentItem(++SelectedPosition, true);
                }
            }));
            Adapter = new GridCalenderViewPagerAdapter(fragmentManager, lifecycle, CachedOnSelectedDateChangedAction);
            // Keeps one page on each side alive, so the neighbouring fragments exist for
            // UpdateOtherFragments to fill.
            MonthViewPager.OffscreenPageLimit = 1;
            MonthViewPager.Adapter = Adapter;
            // Starting in the min month rests on page 0, so no earlier page can be reached.
            if (CurrentDate.Year == MinDate.Year && CurrentDate.Month == MinDate.Month)
            {
                SelectedPosition = 0;
                IsPrevBtnEnabled = false;
            }
            MonthViewPager.SetCurrentItem(SelectedPosition, false);
            MonthViewPager.RegisterOnPageChangeCallback(new ViewPagerListeners(state =>
            {
                // Acts only once a swipe or an arrow move has settled.
                if (state != ViewPager2.ScrollStateIdle)
                {
                    return;
                }

                var isCurDateOnMinDate = CurrentDate.Year == MinDate.Year && CurrentDate.Month == MinDate.Month;
                var isCurDateOnMaxDate = CurrentDate.Year == MaxDate.Year && CurrentDate.Month == MaxDate.Month;

                // When resting on page 0 at the min month or on page 2 at the max month, nothing
                // shifts and the disabled arrow stays off.
                if ((MonthViewPager.CurrentItem == 0 && isCurDateOnMinDate) || (MonthViewPager.CurrentItem == 2 && isCurDateOnMaxDate))
                {
                    return;
                }

                IsPrevBtnEnabled = true;
                IsNextBtnEnabled = true;

                // When leaving the min month forward, page 1 already shows the next month, so
                // CurrentDate advances to it and SelectedPosition returns to the middle. For
                // example, with MinDate in January and January shown on page 0, moving to page 1
                // sets CurrentDate to February.
                if (MonthViewPager.CurrentItem == 1 && isCurDateOnMinDate)
                {
                    CurrentDate = CurrentDate.AddMonths(1);
                    SelectedPosition = 1;
                }
                else if (MonthViewPager.CurrentItem == 1 && isCurDateOnMaxDate)
                {
                    // Mirror case for leaving the max month backward.
                    CurrentDate = CurrentDate.AddMonths(-1);
                    SelectedPosition = 1;
                }
                else if (MonthViewPager.CurrentItem == 0)
                {
                    // PrevDate still holds the month before the old CurrentDate, which is the new
                    // CurrentDate, so this test asks whether the view has just reached the min
                    // month. For example, with MinDate in January and CurrentDate in February,
                    // swiping to page 0 gives January: the pager stays there and the back arrow
                    // turns off. Starting from March, the same swipe gives February and snaps back
                    // to page 1.
                    CurrentDate = CurrentDate.AddMonths(-1);
                    if (PrevDate.Year == MinDate.Year && PrevDate.Month == MinDate.Month)
                    {
                        SelectedPosition = 0;
                        IsPrevBtnEnabled = false;
                    }
                    else
                    {
                        SelectedPosition = 1;
                        MonthViewPager.SetCurrentItem(SelectedPosition, false);
                    }
                }
                else if (MonthViewPager.CurrentItem == 2)
                {
                    // Same logic going forward; NextDate holds the month after the old
                    // CurrentDate.
                    CurrentDate = CurrentDate.AddMonths(1);
                    if (NextDate.Year == MaxDate.Year && NextDate.Month == MaxDate.Month)
                    {
                        SelectedPosition = 2;
                        IsNextBtnEnabled = false;
                    }
                    else
                    {
                        SelectedPosition = 1;
                        MonthViewPager.SetCurrentItem(SelectedPosition, false);
                    }
                }
                else
                {
                    return;
                }
                // Reloads the title and the page at SelectedPosition with the new month. The
                // neighbours are refilled from the page-selected callback below, not here.
                UpdateMainFragment();
            }, position =>
            {
                // Reacts only to selections of the page at SelectedPosition. The lock flips on
                // each such call, so UpdateOtherFragments runs on every second one, starting with
                // the second.
                if (position == SelectedPosition)
                {
                    if (IsOnPageSelectionExecutionLocked)
                    {
                        IsOnPageSelectionExecutionLocked = false;
                        return;
                    }
                    IsOnPageSelectionExecutionLocked = true;
                    UpdateOtherFragments();
                }
            }));
            // Fills the weekday names, the title and the pages around the starting CurrentDate
            // before the first swipe.
            SetDayOfWeekNames();
            UpdateMainFragment();
            UpdateOtherFragments();
            // When starting on page 0, page 1 is filled as the next neighbour, so page 2 gets the
            // month after that here.
            if (SelectedPosition == 0)
            {
                Adapter.PageFragment(2)?.SetData(CurrentDate.AddMonths(2).Date, AppointmentsMap);
            }
            SelectedPageFragment.SetSelectedDate(CurrentDate);
            // The adapter now holds the cached callback, and clearing the cache drops this view's
            // own reference to it.
            CachedOnSelectedDateChangedAction = null;        
        }

        public void SetSelectedDate(DateTime date)
        {
            // Before Init this only records the date, which sets the month Init starts on. After
            // Init it refills all three pages.
            SetDisplayedDate(date);
            SelectedPageFragment?.SetSelectedDate(date);
        }

        public void HighlightDate(DateTime date)
        {
            if (Adapter == null)
            {
                return;
            }

            // Always centres on page 1 with animation before refilling, whatever month the date
            // falls in.
            SelectedPosition = 1;
            MonthViewPager.SetCurrentItem(SelectedPosition, true);
            SetDisplayedDate(date);
            SelectedPageFragment.HighlightDate(date);
        }

        /// <summary>
        /// Derives PrevDate and NextDate as the months on either side; UpdateOtherFragments
        /// recomputes them the same way.
        /// </summary>
        private void SetDisplayedDate(DateTime date)
        {
            CurrentDate = date;
            PrevDate = CurrentDate.AddMonths(-1).Date;
            NextDate = CurrentDate.AddMonths(1).Date;
            if (Adapter == null)
            {
                return;
            }
            UpdateMainFragment();
            UpdateOtherFragments();
        }

        public void NavigateToToday()
        {
            HighlightDate(DateTime.Today);
        }

        public void SetData(Dictionary<string, Dictionary<string, List<CalendarAppointment>>> dataMap)
        {
            AppointmentsMap = dataMap;
            // Only the visible page gets the new map now; the neighbours pick it up on their next
            // fill.
            SelectedPageFragment?.SetData(CurrentDate, dataMap);
        }

        /// <summary>
        /// Before Init this only stores the culture, which Init then uses for the weekday header
        /// and month title.
        /// </summary>
        public void SetCultureInfo(CultureInfo cultureInfo)
        {
            CultureInfo = cultureInfo;
            TextInfo = CultureInfo.TextInfo;
            if (Adapter == null)
            {
                return;
            }
            UpdateDisplayedMonthTitle();
            SetDayOfWeekNames();
        }

        /// <summary>
        /// Before Init the action is cached and passed to the adapter's constructor in Init.
        /// Afterwards it goes straight to the adapter.
        /// </summary>
        public void SetOnSelectedDateChangedAction(Action<DateTime> action)
        {
            if (Adapter == null)
            {
                CachedOnSelectedDateChangedAction = action;
                return;
            }
            Adapter.SetOnSelectedDateChangedAction(action);
        }

        private void UpdateMainFragment()
        {
            UpdateDisplayedMonthTitle();
            SelectedPageFragment.SetData(CurrentDate, AppointmentsMap);
        }

        private void UpdateOtherFragments()
        {
            PrevDate = CurrentDate.AddMonths(-1).Date;
            NextDate = CurrentDate.AddMonths(1).Date;
            PrevPageFragment?.SetData(PrevDate, AppointmentsMap);
            NextPageFragment?.SetData(NextDate, AppointmentsMap);
        }

        private void SetDayOfWeekNames()
        {
            // AbbreviatedDayNames starts at Sunday, which matches the label order here. Each name
            // is title-cased with the current TextInfo.
            var days = CultureInfo.DateTimeFormat.AbbreviatedDayNames;
            FindViewById<TextView>(Resource.Id.daySun).Text = TextInfo.ToTitleCase(days[0]);
            FindViewById<TextView>(Resource.Id.dayMon).Text = TextInfo.ToTitleCase(days[1]);
            FindViewById<TextView>(Resource.Id.dayTue).Text = TextInfo.ToTitleCase(days[2]);
            FindViewById<TextView>(Resource.Id.dayWed).Text = TextInfo.ToTitleCase(days[3]);
            FindViewById<TextView>(Resource.Id.dayThu).Text = TextInfo.ToTitleCase(days[4]);
            FindViewById<TextView>(Resource.Id.dayFri).Text = TextInfo.ToTitleCase(days[5]);
            FindViewById<TextView>(Resource.Id.daySat).Text = TextInfo.ToTitleCase(days[6]);
        }

        public void OnDestroy()
        {
            // Tears down the adapter and then disposes this view, so nothing on it should be
            // called afterwards.
            Adapter?.OnDestroy();
            Dispose();
        }
    }
}
