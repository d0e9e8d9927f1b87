/*
 * Base contract for bus messages: each one exposes the object that sent it.
 */
namespace Mobile.Core.Bus
{
    public interface ITinyMessage
    {
        object Sender { get; }
    }
}
