/*
 * A ViewPager2 adapter for a calendar that always shows three pages, one each for the previous,
 * current and next month. Every constructor calls Init, which builds the three
 * CalendarMonthPageFragment instances once and hands each the same date-selection callback.
 * CreateFragment returns these prebuilt instances instead of making new ones, so ItemCount is
 * always 3. The callback can be swapped later for all pages at once, and OnDestroy clears a static
 * cache kept by GridCalendarGridViewAdapter.
 */
using System;
using System.Collections.Generic;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Adapter;
using Mobile.Core.Common.Droid.Views;

namespace Mobile.Core.Common.Droid.Adapters
{
	public class GridCalenderViewPagerAdapter : FragmentStateAdapter
	{
		/// <summary>
		/// Index 0 is the previous month, 1 the current and 2 the next; PageFragment reads the same
		/// list.
		/// </summary>
		List<CalendarMonthPageFragment> PageList;

		public GridCalenderViewPagerAdapter(Fragment fragment) : base(fragment)
		{
			Init();
		}

		public GridCalenderViewPagerAdapter(FragmentActivity fragmentActivity) : base(fragmentActivity)
		{
			Init();
		}

		public GridCalenderViewPagerAdapter(FragmentManager fragmentManager, Lifecycle lifecycle) : base(fragmentManager, lifecycle)
		{
			Init();
		}

		public GridCalenderViewPagerAdapter(FragmentManager fragmentManager, Lifecycle lifecycle , Action<DateTime> onSelectedDateChangedAction) : base(fragmentManager, lifecycle)
		{
			Init(onSelectedDateChangedAction);
		}

		public override int ItemCount => PageList.Count;

		/// <summary>
		/// Gives back the stored instance for the position, so repeated calls for one position
		/// return the same fragment.
		/// </summary>
		public override Fragment  CreateFragment(int position) => PageList[position];

		void Init(Action<DateTime> onSelectedDateChangedAction = null)
		{
			// Makes Init run only once, since PageList is null only before its first call.
			if (PageList != null)
				return;

			// The callback is null when the constructor took none; SetOnSelectedDateChangedAction
			// can supply it later.
			PageList = new List<CalendarMonthPageFragment>
			{
				new CalendarMonthPageFragment(onSelectedDateChangedAction, (int)MonthOrdering.Previous),
                new CalendarMonthPageFragment(onSelectedDateChangedAction,(int)MonthOrdering.Current),
                new CalendarMonthPageFragment(onSelectedDateChangedAction,(int)MonthOrdering.Next)
			};
		}

        /// <summary>
        /// Valid positions are 0 to 2; any other value makes the list indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public CalendarMonthPageFragment PageFragment(int position) => PageList[position];

		public void SetOnSelectedDateChangedAction(Action<DateTime> action)
		{
			if (PageList != null)
			{
				foreach(var pageItem in PageList)
				{
					pageItem.SetOnSelectedDateChangedAction(action);
				}
			}
		}

		public void OnDestroy()
		{
			// Nothing in this adapter calls OnDestroy, so the cache is cleared only when the owner
			// calls it.
			GridCalendarGridViewAdapter.ClearCache();
		}
	}
}
