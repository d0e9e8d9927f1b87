/*
 * Publishes three messages through BusManager to two subscriptions on one observer, one of them
 * filtered to values above 1. UnsubscribeAll then stops delivery, so 3 reaches neither list.
 */
using Mobile.Core.Bus;
using Xunit;

namespace Veltenex.Tests.Core;

public class MessengerHubTests
{
    private sealed class TestMessage(object sender, int value) : GenericTinyMessage<int>(sender, value);

    [Fact]
    public void Delivers_published_messages_to_matching_subscribers_until_unsubscribed()
    {
        var bus = new BusManager(new TinyMessengerHub());
        var observer = new object();
        var received = new List<int>();
        var filtered = new List<int>();
        bus.Subscribe<TestMessage>(observer, m => received.Add(m.Content));
        bus.Subscribe<TestMessage>(observer, m => filtered.Add(m.Content), m => m.Content > 1);

        bus.Publish(new TestMessage(this, 1));
        bus.Publish(new TestMessage(this, 2));
        // UnsubscribeAll is static and keys on the observer, removing both subscriptions at once.
        BusManager.UnsubscribeAll(observer);
        bus.Publish(new TestMessage(this, 3));

        Assert.Equal(new[] { 1, 2 }, received);
        Assert.Equal(new[] { 2 }, filtered);
    }
}
