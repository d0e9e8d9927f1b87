/*
 * Runs a bound command when the target view is long-clicked. Setting the target weakly subscribes
 * to the view's LongClick event. Each long click calls Execute(null) only if a command is bound
 * and CanExecute(null) returns true, and disposing drops the subscription.
 */
using System;
using System.Windows.Input;
using Android.Views;
using Mobile.Core.Mvvm.Common.Bindings.Targets;
using Mobile.Core.Mvvm.Common.Extensions;

namespace Mobile.Core.Mvvm.Droid.Bindings.Targets
{
	public class ViewLongClickBinding: BaseTargetBinding<View, ICommand>
	{
	    public const string LongClick = "LongClick";

	    private IDisposable subscription;

	    protected override void OnSetTarget()
	    {
            subscription = Target.WeakSubscribe<View, View.LongClickEventArgs>(LongClick, OnViewLongClick);
        }

        private void OnViewLongClick(object sender, View.LongClickEventArgs longClickEventArgs)
	    {
	        if (Value == null)
	        {
	            return;
	        }

	        if (!Value.CanExecute(null))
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
                // Clearing the field makes a repeated Dispose skip the subscription that was
                // already released.
                subscription = null;
	        }

	        base.Dispose(isDisposing);
	    }
    }
}
