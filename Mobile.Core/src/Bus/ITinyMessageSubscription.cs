/*
 * Subscription contract: a token for identity, a per-message delivery check, and Deliver itself.
 */
namespace Mobile.Core.Bus
{
    public interface ITinyMessageSubscription
    {
        TinyMessageSubscriptionToken SubscriptionToken { get; }

        bool ShouldAttemptDelivery(ITinyMessage message);
        void Deliver(ITinyMessage message);
    }
}
