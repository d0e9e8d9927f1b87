/*
 * Binds a command to an Android view. Setting the target weakly subscribes to the view's Click
 * event by name, a click runs the command, and the view's Enabled state follows CanExecute.
 * Dispose ends the weak subscription and detaches from the current command.
 */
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
        private ICommand command;

        protected override void OnSetTarget()
        {
            // Click is both the binding name and the event name passed to WeakSubscribe.
            subscription = Target.WeakSubscribe<View, EventArgs>(Click, OnViewClick);
        }

        /// <summary>
        /// The view is enabled while its command can run (a save button follows its CanExecute).
        /// </summary>
        protected override void OnSetValue()
        {
            // The old command is detached first so its later CanExecuteChanged no longer touches
            // this view.
            if (command != null) command.CanExecuteChanged -= OnCanExecuteChanged;
            command = Value;
            // A null command leaves Enabled as it was.
            if (command == null) return;
            command.CanExecuteChanged += OnCanExecuteChanged;
            // Called right away so Enabled is correct before the command raises its first change.
            OnCanExecuteChanged(null, EventArgs.Empty);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            // Target can still be null if a value arrives before SetTarget, so this check covers
            // that order.
            if (Target != null && command != null) Target.Enabled = command.CanExecute(null);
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
                if (command != null) command.CanExecuteChanged -= OnCanExecuteChanged;
                command = null;
            }

            base.Dispose(isDisposing);
        }
    }
}
