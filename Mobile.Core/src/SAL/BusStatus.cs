/*
 * Two-state bus status: Stopped is zero and Running is one.
 */
namespace Mobile.Core.SAL
{
    public enum BusStatus
    {
        Stopped = 0,
        Running = 1
    }
}
