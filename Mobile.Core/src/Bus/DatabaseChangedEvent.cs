/*
 * A bus message carrying a DatabaseEventType value as its content, with the sender held weakly by
 * the base class.
 */
namespace Mobile.Core.Bus
{
    public class DatabaseChangedEvent : GenericTinyMessage<DatabaseEventType>
    {
        public DatabaseChangedEvent(object sender, DatabaseEventType type)
            : base(sender, type)
        { }
    }
}
