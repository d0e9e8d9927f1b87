/*
 * Adds contact, role and business-unit details to an id/name employee row.
 * GetCurrentLoggedFormsManagerEmployee matches the inherited Id against the logged-in employee's
 * EmpId.
 */
namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    using System.Collections.Generic;

    public class FormsManagerEmployeeResult : IdNameResult
    {
        public string Email { get; set; }

        public string RoleId { get; set; }

        public string Role { get; set; }

        public string BusinessUnitId { get; set; }

        public string BusinessUnit { get; set; }

        public List<string> RoleList { get; set; }

        public List<string> RoleIds { get; set; }
    }
}
