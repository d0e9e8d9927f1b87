/*
 * Names the "BusinessUnits" lookup, shaped as a caption plus an item array.
 */
namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("BusinessUnits")]
    public class BusinessUnitsLookupData : FormsManagerBranchResult
    {
    }
}
