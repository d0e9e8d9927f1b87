using Mobile.Core.Mvvm.Common.Interfaces;
using Veltenex.Mobile.Core.Resources;

namespace Veltenex.Mobile.Core
{
    /// <summary>
    /// Provides access to string resources used in MVVM operations from the Common layer.
    /// </summary>
    public class MvvmStrings : IMvvmStrings
    {
        /// <inheritdoc/>
        public string NoSearchResultsTryAgain => AppStrings.NoSearchResults;

        /// <inheritdoc/>
        public string NoResults => AppStrings.NoResults;
        
        /// <inheritdoc/>
        public string Done => AppStrings.Done;
    }
}
