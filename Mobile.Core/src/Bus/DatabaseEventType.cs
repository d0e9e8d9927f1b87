/*
 * Database event kinds for the bus; Created, with value zero, is listed.
 */
namespace Mobile.Core.Bus
{
    public enum DatabaseEventType
    {
        Created = 0
    }
}
