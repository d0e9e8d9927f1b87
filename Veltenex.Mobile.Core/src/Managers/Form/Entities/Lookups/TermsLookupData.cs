/*
 * Gives the "Terms" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("Terms")]
    public class TermsLookupData : List<FormsManagerLookupResult> { }
}
