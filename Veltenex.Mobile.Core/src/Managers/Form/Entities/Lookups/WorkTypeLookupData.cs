/*
 * Gives the "WorkType" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("WorkType")]
    public class WorkTypeLookupData : List<FormsManagerLookupResult> { }
}
