namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// An entry of a template's item list.
    /// </summary>
    public class Item
    {
    }
}
