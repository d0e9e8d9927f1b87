/*
 * Adapts two delegates to ViewPager2's page-change callback, so callers can pass it to
 * RegisterOnPageChangeCallback without writing a subclass. Either delegate may be null, and that
 * notification is then ignored. Scroll-offset events are not overridden and keep the base
 * behaviour.
 */
using System;
using AndroidX.ViewPager2.Widget;

namespace Mobile.Core.Common.Droid.Utility
{
	/// <summary>
	/// Callback for ViewPager2 page‑change events.
	/// Pass delegates to receive state and selection notifications.
	/// </summary>
	public class ViewPagerListeners : ViewPager2.OnPageChangeCallback
	{
		private readonly Action<int> _onPageScrollStateChangedAction;
		private readonly Action<int> _onPageSelectedAction;

		/// <param name="onPageScrollStateChangedAction">
		/// Invoked when the scroll state changes (<see cref="ViewPager2.ScrollStateIdle"/>,
		/// <see cref="ViewPager2.ScrollStateDragging"/>, or <see cref="ViewPager2.ScrollStateSettling"/>).
		/// </param>
		/// <param name="onPageSelectedAction">
		/// Invoked right after a page becomes selected; the argument is the new zero‑based position.
		/// </param>
		public ViewPagerListeners(
			Action<int> onPageScrollStateChangedAction,
			Action<int> onPageSelectedAction)
		{
			_onPageScrollStateChangedAction = onPageScrollStateChangedAction;
			_onPageSelectedAction = onPageSelectedAction;
		}

		public override void OnPageScrollStateChanged(int state) => _onPageScrollStateChangedAction?.Invoke(state);

		public override void OnPageSelected(int position) => _onPageSelectedAction?.Invoke(position);
	}
}
