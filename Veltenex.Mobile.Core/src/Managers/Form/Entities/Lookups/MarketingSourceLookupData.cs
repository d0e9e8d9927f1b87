/*
 * Gives the "MarketingSource" lookup name to a list of id/name/description rows, as read back.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("MarketingSource")]
    public class MarketingSourceLookupData : List<FormsManagerLookupResult> { }
}
