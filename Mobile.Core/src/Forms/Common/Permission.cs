namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// Whether the users of a role may fill a field.
    /// </summary>
    public class Permission
    {
        public string Role { get; set; }
        public bool CanEdit { get; set; }
    }
}
