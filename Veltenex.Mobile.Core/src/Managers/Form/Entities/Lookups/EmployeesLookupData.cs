/*
 * Ties the "Employees" lookup name to a list of employee rows with role fields.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("Employees")]
    public class EmployeesLookupData : List<FormsManagerEmployeeResult> { }
}
