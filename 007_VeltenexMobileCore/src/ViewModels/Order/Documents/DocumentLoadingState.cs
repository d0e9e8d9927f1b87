namespace Veltenex.Mobile.Core.ViewModels.Order.Documents
{
    public enum DocumentLoadingState
    {
        /// <summary>
        /// None is the zero value, so an unset state reads as None.
        /// </summary>
        None,
        NotLoaded,
        Loading,
        Loaded
    }
}
