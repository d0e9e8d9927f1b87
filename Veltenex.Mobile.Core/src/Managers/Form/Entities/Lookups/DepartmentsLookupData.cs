/*
 * Gives the "Departments" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("Departments")]
    public class DepartmentsLookupData : List<FormsManagerLookupResult> { }
}
