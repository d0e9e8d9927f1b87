namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    /// <summary>
    /// Base entry shared by every lookup result.
    /// </summary>
    public class IdNameResult
    {
        /// <summary>
        /// Form Desktop has returned some Id's as GUIDs, some as integers so lets be safe.
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
