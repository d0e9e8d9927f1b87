/*
 * Closable fragment variant that turns off the toolbar back button and reports DefaultToolbarId as
 * its toolbar id, keeping the inherited go-back and navigation handling.
 */
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Droid.Views.Abstract
{
    public abstract class SMBaseNoToolbarClosableFragment<TViewModel> : SMBaseClosableFragment<TViewModel>
        where TViewModel : class, INavigationViewModel
    {
        private const int DefaultToolbarId = -2147483648;

        #region Base Override

        protected override int ToolbarId => DefaultToolbarId;

        protected override bool HasOptionsMenu => false;

        protected override bool ShowTitleOnToolbar => false;

        protected override bool ShowBackButtonOnToolbar => false;

        #endregion
    }
}
