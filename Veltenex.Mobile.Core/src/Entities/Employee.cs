namespace Veltenex.Mobile.Core.Entities;

public class Employee : VeltenexBusinessEntityBase
{
    public string EmpId { get; set; }
    public string First { get; set; }
    public string Last { get; set; }
    public string Name { get; set; }

    // Department code (Department.Code).
    public string DeptId { get; set; }

    // Mobile profile: days of past work shown, days of future work shown, most orders shown.
    public int Smm2Prev { get; set; }
    public int Smm2Days { get; set; }
    public int Smm2Ords { get; set; }

    // Raw values of FeatureAccessLevel and PriceVisibility as the back office sends them.
    public int FormsAccess { get; set; }
    public int PriceAccess { get; set; }

    public FeatureAccessLevel GetFormsFeatureAccessLevel()
    {
        return Enum.IsDefined(typeof(FeatureAccessLevel), FormsAccess) ? (FeatureAccessLevel)FormsAccess : FeatureAccessLevel.NoAccess;
    }

    public PriceVisibility GetPriceVisibility()
    {
        return Enum.IsDefined(typeof(PriceVisibility), PriceAccess) ? (PriceVisibility)PriceAccess : PriceVisibility.None;
    }
}
