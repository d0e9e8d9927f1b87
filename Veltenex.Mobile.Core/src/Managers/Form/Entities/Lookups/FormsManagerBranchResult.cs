/*
 * Shape of a lookup reply that has one caption and an array of id/name items.
 */
namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    public class FormsManagerBranchResult
    {
        public string Caption { get; set; }

        public IdNameResult[] Items { get; set; }
    }
}
