namespace Veltenex.Mobile.Core.Entities;

public class ItSubCat : LookUp
{
    /// <summary>
    /// Code of the primary category this subcategory belongs to.
    /// </summary>
    public string PriCat { get; set; }
}
