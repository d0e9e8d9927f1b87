// Who sees item prices: the employee on the device, the customer's documents, or both.
namespace Veltenex.Mobile.Core.Entities;

public enum PriceVisibility
{
    None = 0,
    EmployeeView = 1,
    CustomerView = 2,
    Both = 3
}
