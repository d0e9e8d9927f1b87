/*
 * Gives the "JobGroup" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("JobGroup")]
    public class JobGroupLookupData : List<FormsManagerLookupResult> { }
}
