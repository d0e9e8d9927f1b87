namespace Veltenex.Mobile.Core.Entities;

/// <summary>
/// Who sees item prices: the employee on the device, the customer's documents, or both.
/// </summary>
public enum PriceVisibility
{
    None = 0,
    EmployeeView = 1,
    CustomerView = 2,
    Both = 3
}
