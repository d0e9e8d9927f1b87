namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// Every lookup list of GET Type/Mobile/Lookups; LookUpManager replaces one table per property.
/// </summary>
public class AllLookUps
{
    public List<Employee> Employees { get; set; }
    public List<OrdSts> OrdSts { get; set; }
    public List<ApptOrdSts> ApptOrdSts { get; set; }
    public List<PurchaseOrderSts> PurchaseOrderSts { get; set; }
    public List<WorkType> WorkTypes { get; set; }
    public List<Department> Departments { get; set; }
    public List<PhoneType> PhoneTypes { get; set; }
    public List<TermType> TermTypes { get; set; }
    public List<SignatureType> SignatureTypes { get; set; }
    public List<Vendor> Vendors { get; set; }
    public List<WareHouse> WareHouses { get; set; }
    public List<ItPriCat> ItPriCats { get; set; }
    public List<ItSubCat> ItSubCats { get; set; }
    public List<SystemManufacturer> SystemManufacturers { get; set; }
    public List<EqType> EqTypes { get; set; }
    public List<JobGroups> JobGroups { get; set; }
    public List<OrderNoteType> OrderNoteTypes { get; set; }
    public List<QuoteNoteType> QuoteNoteTypes { get; set; }
    public List<DocumentType> DocumentTypes { get; set; }
    public List<AppType> AppTypes { get; set; }
}
