using System.Threading.Tasks;

namespace Mobile.Core.Utilities
{
    /// <summary>
    /// Interface for copying content to the platform clipboard
    /// </summary>
    public interface IClipboardUtility
    {
        /// <summary>
        /// Copy to clipboard.
        /// </summary>
        /// <param name="toastMessage">Toast message to display after the item is copied.</param>
        /// <param name="fieldValue">Value to store in clipboard</param>
        Task CopyToClipboardAsync(string toastMessage, string fieldValue);
    }
}
