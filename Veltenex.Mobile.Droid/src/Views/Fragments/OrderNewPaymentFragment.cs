/*
 * Hosts the payment screen as three tabs over a ViewPager2 whose pages come from
 * PaymentTypeStateAdapter, built from the view model's Param. InitView sets up the toolbar title,
 * then the pager, then the tab layout; the pager must exist before the tab handler uses it.
 * Swiping is off, so choosing a tab is the only way the pager changes page, and only the chosen
 * tab's icon shows the highlight background.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Order.Payment;
using Veltenex.Mobile.Droid.Adapters;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments
{
    public class OrderNewPaymentFragment : SMBaseClosableFragment<OrderNewPaymentViewModel>
    {
        /// <summary>
        /// Sets the size of both arrays and the number of tabs InitTabs configures; the TabLayout
        /// must already contain at least this many tabs.
        /// </summary>
        private const int TabsCount = 3;
        private readonly TextView[] tabTextViews;
        private readonly ImageView[] tabIcons;

        private TextView toolbarTitleTextView;
        private TabLayout tabLayout;
        private ViewPager2 pager;
        private PaymentTypeStateAdapter adapter;
        private string[] tabTitles;

        public OrderNewPaymentFragment()
        {
            tabTextViews = new TextView[TabsCount];
            tabIcons = new ImageView[TabsCount];
        }

        protected override int ResourceLayoutId => Resource.Layout.fragment_order_new_payment;

        protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<OrderNewPaymentViewModel>, OrderNewPaymentViewModel> bindingSet)
        {
            base.DoBind(bindingSet);
            bindingSet.Bind(toolbarTitleTextView)
                .For(v => v.Text)
                .To(vm => vm.Title);
        }

        protected override void InitView()
        {
            base.InitView();
            InitToolbarContent();
            InitViewContent();
        }

        private void InitToolbarContent()
        {
            toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.orderNewPaymentFragment_textView_title);
        }

        private void InitViewContent()
        {
            InitViewPager();
            InitTabLayout();
        }

        private void InitViewPager()
        {
            pager = View.FindViewById<ViewPager2>(Resource.Id.orderNewPaymentFragment_viewPager);
            // The adapter gets the child fragment manager and this fragment's lifecycle along with
            // the view model's Param.
            adapter = new PaymentTypeStateAdapter(ChildFragmentManager, Lifecycle, ViewModel.Param);
            pager.Adapter = adapter;
            // Swipes are disabled, so a page change happens only through tab selection.
            pager.UserInputEnabled = false;
            // Setting the offscreen limit to the item count keeps every page around once it is
            // created, so switching tabs doesn't tear a page down.
            pager.OffscreenPageLimit = adapter.ItemCount;
        }

        private void InitTabLayout()
        {
            Android.Content.Context context = Platform.AppContext;
            // One drawable instance serves as the highlight; the handler gives it to at most one
            // icon at a time.
            Drawable selectedBackground = Resources.GetDrawable(Resource.Drawable.wrp_tab_background, context.Theme);
            // The order of the titles sets the labels for tab indexes 0, 1 and 2.
            tabTitles = new[]
            {
                ViewModel.CardTitle,
                ViewModel.CheckTitle,
                ViewModel.CashTitle
            };
            tabLayout = View.FindViewById<TabLayout>(Resource.Id.orderNewPaymentFragment_tabLayout);
            InitTabs();
            // Runs when the selection changes. For example, selecting position 1 clears icons 0
            // and 2, gives icon 1 the highlight, and smooth-scrolls the pager to page 1.
            tabLayout.TabSelected += (sender, args) =>
            {
                TabLayout.Tab tab = args.Tab;
                tabIcons[0].SetImageDrawable(tab.Position == 0 ? selectedBackground : null);
                tabIcons[1].SetImageDrawable(tab.Position == 1 ? selectedBackground : null);
                tabIcons[2].SetImageDrawable(tab.Position == 2 ? selectedBackground : null);
                pager.SetCurrentItem(tab.Position, true);
            };
        }

        private void InitTabs()
        {
            for (int i = 0; i < TabsCount; i++)
            {
                // GetTabAt returns existing tabs; none are added here.
                TabLayout.Tab tab = tabLayout.GetTabAt(i);
                tab.SetCustomView(Resource.Layout.tab_item_text_icon);
                tabTextViews[i] = tab.CustomView.FindViewById<TextView>(Resource.Id.tabItemTextIcon_textView_text);
                tabTextViews[i].SetText(tabTitles[i], TextView.BufferType.Normal);
                tabIcons[i] = tab.CustomView.FindViewById<ImageView>(Resource.Id.tabItemTextIcon_imageView_icon);
                // Only the first tab starts highlighted, matching the pager's initial page 0
                // before any TabSelected event.
                if (i == 0)
                {
                    tabIcons[i].SetImageResource(Resource.Drawable.wrp_tab_background);
                }
            }
        }
    }
}
