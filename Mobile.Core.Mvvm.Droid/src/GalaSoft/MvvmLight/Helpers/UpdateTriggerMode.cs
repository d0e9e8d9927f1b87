/*
 * Lists when a binding pushes updates: on lost focus or property change.
 */
namespace GalaSoft.MvvmLight.Helpers
{
    public enum UpdateTriggerMode
    {
        LostFocus,

        PropertyChanged
    }
}
