/*
 * Gives the "JobPhase" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("JobPhase")]
    public class JobPhaseLookupData : List<FormsManagerLookupResult> { }
}
