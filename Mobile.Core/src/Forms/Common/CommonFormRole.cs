/*
 * A role given by its id and its display name.
 */
namespace Mobile.Core.Forms.Common
{
    public class CommonFormRole
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
