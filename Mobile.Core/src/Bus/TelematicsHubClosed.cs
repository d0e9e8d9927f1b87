/*
 * Three bus messages with no content, for telematics started, stopped and token invalidated. Each
 * carries only its sender, so subscribers tell them apart by type alone.
 */
namespace Mobile.Core.Bus
{
    public class TelematicsStartedEvent : TinyMessageBase
    {
        public TelematicsStartedEvent(object sender) : base(sender)
        { }
    }

    public class TelematicsStoppedEvent : TinyMessageBase
    {
        public TelematicsStoppedEvent(object sender) : base(sender)
        { }
    } 

    public class TelematicsTokenInvalidatedEvent : TinyMessageBase
    {
        public TelematicsTokenInvalidatedEvent(object sender) : base(sender)
        { }
    }
}
