/*
 * Lists the kinds of pending dashboard item, from orders and quotes to open, priority and stale
 * ones.
 */
namespace Veltenex.Mobile.Core.ViewModels.Dashboard;

public enum PendingItemType
{
    Order,
    Quote,
    Completed,
    Open,
    Priority,
    Stale
}
