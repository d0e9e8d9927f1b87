using AndroidX.RecyclerView.Widget;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Home.Abstract;

/// <summary>
/// A work-list page of the home tab; the dashboard scrolls its list back to the top.
/// </summary>
public interface IHomeFeedBaseFragment
{
    RecyclerView RecyclerView { get; }
}
