/*
 * Contract for an intermediary that delivers one message to one subscription.
 */
namespace Mobile.Core.Bus
{
    public interface ITinyMessageProxy
    {
        void Deliver(ITinyMessage message, ITinyMessageSubscription subscription);
    }
}
