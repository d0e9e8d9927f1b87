/*
 * Poller states, pairing each settled state with its pending request state.
 */
namespace Mobile.Core.SAL
{
    public enum PollerState
    {
        Stopped = 0,
        StopRequested = 1,
        Started = 2,
        StartRequested = 3,
        Paused = 4,
        PauseRequested = 5
    }
}
