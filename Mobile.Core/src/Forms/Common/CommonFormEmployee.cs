namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// A possible recipient of a form, in one of his roles.
    /// </summary>
    public class CommonFormEmployee
    {
        public string EmployeeId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Role { get; set; }
        public string RoleId { get; set; }
    }
}
