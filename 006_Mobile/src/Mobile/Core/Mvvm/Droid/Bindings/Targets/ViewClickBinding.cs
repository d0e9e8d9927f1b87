using System.Windows.Input;
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Targets;
using Mobile.Core.Mvvm.Common.Extensions;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
    public class ViewClickBinding : BaseTargetBinding<View, ICommand>
    {
        public const string Click = "Click";

        private IDisposable subscription;

        protected override void OnSetTarget()
        {
            subscription = Target.WeakSubscribe<View, EventArgs>(Click, OnViewClick);
        }

        /// <summary>
        /// Runs the bound command with a null parameter when CanExecute(null) allows it.
        /// </summary>
        private void OnViewClick(object sender, EventArgs e)
        {
            if (Value == null || !Value.CanExecute(null))
            {
                return;
            }

            Value.Execute(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                subscription?.Dispose();
                subscription = null;
            }

            base.Dispose(isDisposing);
        }
    }
}
