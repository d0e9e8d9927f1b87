/*
 * A bus message with no content, carrying only its sender, published when connectivity changes.
 */
namespace Mobile.Core.Bus
{
    public class ConnectivityChangedEvent : TinyMessageBase
    {
        public ConnectivityChangedEvent(object sender) 
            : base(sender)
        { }

    }
}
