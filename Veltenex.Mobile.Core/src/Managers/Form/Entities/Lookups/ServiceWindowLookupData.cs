/*
 * Gives the "ServiceWindow" lookup name to a list of id/name/description rows, as read back.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("ServiceWindow")]
    public class ServiceWindowLookupData : List<FormsManagerLookupResult> { }
}
