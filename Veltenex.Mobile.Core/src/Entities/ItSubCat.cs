namespace Veltenex.Mobile.Core.Entities;

public class ItSubCat : LookUp
{
    // Code of the primary category this subcategory belongs to.
    public string PriCat { get; set; }
}
