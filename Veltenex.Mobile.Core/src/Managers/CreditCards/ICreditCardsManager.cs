/*
 * Stored cards per order: fetch them, check for or read them, and clear one order's cards or all.
 */
using Veltenex.Mobile.Core.Entities.MobileModels;

namespace Veltenex.Mobile.Core.Managers.CreditCards;

public interface ICreditCardsManager
{
    Task FetchOrderStoredCards(Guid orderId);
    bool HasStoredCards(Guid orderId);
    Task<StoredCard[]> GetOrderStoredCards(Guid orderId);
    void ClearStoredCards(Guid orderId);
    void ClearStoredCards();
}
