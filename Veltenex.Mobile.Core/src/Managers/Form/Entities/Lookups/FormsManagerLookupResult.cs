/*
 * Extends an id/name lookup row with a free-text description.
 */
namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    public class FormsManagerLookupResult : IdNameResult
    {
        public string Description { get; set; }
    }
}
