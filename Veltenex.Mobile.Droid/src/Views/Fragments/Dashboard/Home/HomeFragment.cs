/*
 * Builds a two-tab strip and a pager whose pages come from HomePagerAdapter for the current layout
 * type. The tabs switch pages, swiping is off, and the strip hides when the adapter has only one
 * page. The layout type, the appointments badge and the date label are bound from the view model,
 * and a change of layout type rebuilds the pager. Tapping the date opens a date picker, and a
 * chosen date goes to the view model's change-date command.
 */
using Android.Views;
using Android.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Mobile.Core.Utilities;
using TinyIoC;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Droid.Adapters.ViewPagers;
using Veltenex.Mobile.Droid.Views.Abstract;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home;

/// <summary>
/// The home tab: the chosen day (tap it to pick another) and its work list, either as "My work"
/// and "Appointments" tabs or as one combined list, as the home layout setting says. Order screens
/// opened from the list stack on this fragment's child manager.
/// </summary>
public class HomeFragment : DrawerAwareBaseFragment<HomeViewModel>
{
    private TabLayout tabLayout;
    private TextView dateTextView;
    private HomeLayoutType layoutType;

    public HomeFragment(DrawerLayout drawerLayout) : base(drawerLayout)
    {
    }

    [Inject]
    public IPickerDialog PickerDialog { get; set; }

    protected override int ResourceLayoutId => Resource.Layout.fragment_home;

    public ViewPager2 ViewPager { get; private set; }

    public int CurrentTab => ViewPager.CurrentItem;

    public HomeLayoutType LayoutType
    {
        get => layoutType;
        set
        {
            // SetField reports whether a new value was stored, so the pages are rebuilt only on a
            // real change.
            if (SetField(ref layoutType, value))
            {
                ShowPages();
            }
        }
    }

    public int AppointmentsCount
    {
        // The badge belongs to the second tab, the appointments tab added in InitView.
        // OrCreateBadge creates it on first access.
        get => tabLayout.GetTabAt(1).OrCreateBadge.Number;
        set => tabLayout.GetTabAt(1).OrCreateBadge.Number = value;
    }

    public void SelectFirstTab() => tabLayout.SelectTab(tabLayout.GetTabAt(0));

    protected override void InitView()
    {
        base.InitView();

        ViewPager = View.FindViewById<ViewPager2>(Resource.Id.homeViewPager);
        // With swiping off, pages change only when a tab is selected.
        ViewPager.UserInputEnabled = false;
        tabLayout = View.FindViewById<TabLayout>(Resource.Id.homeTabLayout);
        tabLayout.AddTab(tabLayout.NewTab().SetText(ViewModel.PendingTabTitle));
        tabLayout.AddTab(tabLayout.NewTab().SetText(ViewModel.AppointmentsTabTitle));
        // Jumps without animation to the page at the tab's position, so the tab order must match
        // the adapter's page order.
        tabLayout.TabSelected += (sender, args) => ViewPager.SetCurrentItem(args.Tab.Position, false);
        dateTextView = View.FindViewById<TextView>(Resource.Id.homeDateTextView);
        dateTextView.AddClickHandler(SelectDate);
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<HomeViewModel>, HomeViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(this).For(v => v.LayoutType).To(vm => vm.LayoutType);
        bindingSet.Bind(this).For(v => v.AppointmentsCount).To(vm => vm.AppointmentsCount);
        bindingSet.Bind(dateTextView).For(v => v.Text).To(vm => vm.CurrentDateStringLocalTime);
    }

    private void ShowPages()
    {
        var adapter = new HomePagerAdapter(ChildFragmentManager, Lifecycle, layoutType);
        ViewPager.Adapter = adapter;
        // Keeps every page alive off screen, so switching tabs does not rebuild them.
        ViewPager.OffscreenPageLimit = adapter.ItemCount;
        SelectFirstTab();
        // With one page, as in the combined list, the tabs are hidden.
        tabLayout.Visibility = adapter.ItemCount > 1 ? ViewStates.Visible : ViewStates.Gone;
    }

    private async void SelectDate()
    {
        var result = await PickerDialog.DatePickerAsync(ViewModel.CurrentDateLocal);

        // When the picker gives no date, the current day stays.
        if (result.TryGetValue(out var date))
        {
            ViewModel.ChangeDateCommand.Execute(date);
        }
    }
}
