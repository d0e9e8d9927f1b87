/*
 * Callback contract for reacting to a selection change.
 */
namespace Veltenex.Mobile.Core.ViewModels.Order.Receipt
{
    public interface ISelectionChangedListener
    {
        void OnSelectionChanged();
    }
}
