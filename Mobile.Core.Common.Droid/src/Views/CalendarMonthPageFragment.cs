/*
 * Shows one month as a GridView backed by GridCalendarGridViewAdapter. Data, the selected date and
 * the date-change callback supplied before the view exists are cached in fields, and OnViewCreated
 * builds the adapter from them. After that, each setter updates both the cache and the adapter.
 * HighlightDate is not cached and only reaches an existing adapter.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Mobile.Core.Utilities.Calendar;

namespace Mobile.Core.Common.Droid.Views
{
    public class CalendarMonthPageFragment : Fragment
    {
        /// <summary>
        /// Set only through the two-argument constructor; otherwise it stays 0.
        /// </summary>
        public int FragmentID { get; private set; }
        public GridCalendarGridViewAdapter Adapter { get; private set; }

        private GridView GridView;
        private DateTime CachedDate;
        private DateTime? CachedSelectedDate;
        private Dictionary<string, Dictionary<string, List<CalendarAppointment>>> CachedDataMap;
        private Action<DateTime> CachedOnSelectedDateChangedAction;

        public CalendarMonthPageFragment()
        {
            // Lets the TinyIoC container inject registered dependencies into this instance's
            // properties.
            TinyIoC.TinyIoCContainer.Current.BuildUp(this);
        }

        public CalendarMonthPageFragment(Action<DateTime> onSelectedDateChangedAction, int fragmentId)
            : this()
        {
            this.CachedOnSelectedDateChangedAction = onSelectedDateChangedAction;
            FragmentID = fragmentId;
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The fragment manager attaches the returned view, so it is not attached to the
            // container here.
            return inflater.Inflate(Resource.Layout.calendar_month_grid, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            GridView = view.FindViewById<GridView>(Resource.Id.gridView);
            // The cached values are kept, so a recreated view gets an adapter with the same data,
            // callback and selection.
            Adapter = new GridCalendarGridViewAdapter(FragmentID, CachedDate, CachedDataMap, CachedOnSelectedDateChangedAction, CachedSelectedDate);
            GridView.Adapter = Adapter;
        }

        /// <summary>
        /// Before the view exists, the values are only cached and picked up by OnViewCreated.
        /// </summary>
        public void SetData(DateTime date, Dictionary<string, Dictionary<string, List<CalendarAppointment>>> dataMap)
        {
            CachedDate = date;
            CachedDataMap = dataMap;
            if (Adapter == null)
            {
                return;
            }
            // Once the adapter exists, data also goes straight to it.
            Adapter.SetData(date, dataMap, true);
        }

        public void SetSelectedDate(DateTime date)
        {
            CachedSelectedDate = date;
            if (Adapter == null)
            {
                return;
            }
            Adapter.SetSelectedDate(date);
        }

        public void HighlightDate(DateTime date)
        {
            // Does nothing before the adapter exists, and the request is not kept for later.
            Adapter?.HighlightDate(date);
        }

        public void SetOnSelectedDateChangedAction(Action<DateTime> action)
        {
            // Cached so that an adapter built later in OnViewCreated also receives the callback.
            CachedOnSelectedDateChangedAction = action;
            if (Adapter == null)
            {
                return;
            }
            Adapter.OnSelectedDateChangedAction = action;
        }
    }
}
