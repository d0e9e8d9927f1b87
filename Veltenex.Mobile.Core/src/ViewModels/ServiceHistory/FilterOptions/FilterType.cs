/*
 * Names the four categories that service history can be filtered by.
 */
namespace Veltenex.Mobile.Core.ViewModels.ServiceHistory.FilterOptions;

public enum FilterType
{
    OrderType,
    Department,
    WorkType,
    Status
}
