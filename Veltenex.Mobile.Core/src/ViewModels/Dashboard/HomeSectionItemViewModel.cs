/*
 * Section header row whose text joins name and count, so "Orders" with 3 items reads "Orders (3)".
 */
namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public class HomeSectionItemViewModel : HomeItemViewModel
{
    public HomeSectionItemViewModel(string sectionName, int itemsCount)
    {
        SectionStringPresentation = $"{sectionName} ({itemsCount})";
    }

    public string SectionStringPresentation { get; }
}
