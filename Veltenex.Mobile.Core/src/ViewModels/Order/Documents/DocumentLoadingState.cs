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
        Loaded,

        // The Android document rows' names: the row shows a preview on Success and the type icon while
        // Pending; the download button is shown on LoadingComplete (the file is not on the device yet, the
        // only state in which the download runs) and the progress on NotSet (while it loads).
        Success = Loaded,
        Pending = NotLoaded,
        NotSelected = None,
        LoadingComplete = NotLoaded,
        NotSet = Loading
    }
}
