/*
 * Wraps synchronous and asynchronous work in a progress dialog or a full-screen animated dialog on
 * the current Android activity. It can check connectivity first, and it turns failures into a
 * toast, an in-app notification or a fallback task. Most methods need Platform.CurrentActivity to
 * be a BaseCoreCompatActivity and return default without running the work when it is not. The
 * dialog is shown through a UI-thread hop before the work starts and is closed afterward by
 * DismissProgressDialog, which looks up the current activity again at that point. The Offline and
 * GifLoadingAnimation methods catch exceptions and yield default, whereas RunWithProgressDialog
 * lets them propagate after closing the dialog.
 */
using System;
using Android.App;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Utilities;
using System.Threading.Tasks;
using Mobile.Core.Common.Droid.Views;
using TinyIoC;
using Mobile.Core.Interfaces;
using Mobile.Core.Common.Droid.Utility.Extensions;
using MGF = Mobile.Core.Utilities.InAppNotification;
using Android.Widget;
using _Microsoft.Android.Resource.Designer;

#pragma warning disable 4014
#pragma warning disable 1998

namespace Mobile.Core.Common.Droid
{
	public partial class AndroidRunWithConnectivity : IRunWithConnectivity
	{
		/// <summary>
		/// Both services are resolved from TinyIoC when the object is created, so they must be
		/// registered before it is built.
		/// </summary>
		public ICommonStrings CommonStrings = TinyIoCContainer.Current.Resolve<ICommonStrings>();
		public MGF.IInAppNotificationService InAppNotificationService = TinyIoCContainer.Current.Resolve<MGF.IInAppNotificationService>();

		public async Task<T> RunOfflineWithDialog<T>(Func<Task<T>> task, string progressDialogMsg = null, string genericErrorMessage = null)
		{
			var activity = Platform.CurrentActivity;
			// Without a BaseCoreCompatActivity there is nowhere to show the dialog or the toast,
			// so the task is not run and default is returned.
			if (activity == null || !(activity is BaseCoreCompatActivity)) return default;
			
			ProgressDialog progressDialog = null;

			// An empty message skips the dialog, so the task runs with no visible progress.
			if (!progressDialogMsg.IsEmpty())
			{
				progressDialog = new ProgressDialog(activity, progressDialogMsg);
				activity.EnsureInvokeOnUIThread(() => 
				{
					// The show is guarded because the activity may have been destroyed, or the
					// dialog already shown, by the time the UI thread runs this.
					if (!activity.IsDestroyed && !progressDialog.IsShowing)
					{
						progressDialog.Show();
					}	
				});
			}
			try
			{
				var result = await task();
				DismissProgressDialog(progressDialog);
				return result;
			}
			catch (Exception e)
			{
				// Any exception is absorbed: the dialog is closed, a toast appears only when
				// genericErrorMessage is given, and the caller receives default(T).
				DismissProgressDialog(progressDialog);
				if (!genericErrorMessage.IsEmpty())
				{
					((BaseCoreCompatActivity) activity).ShowToast(genericErrorMessage, ToastLength.Long);
				}
				return default;
			}
		}

		public async Task<T> RunOfflineConnectivityWithDialog<T>(IConnectivityStatus connectivityStatus, Func<Task<T>> task, bool checkConnectivity, string progressDialogMsg = null, string genericErrorMsg = null, Func<Task<T>> fallbackOfflineTask = null)
		{
			var baseOfflineError = CommonStrings.BaseOfflineError;
			
			var activity = Platform.CurrentActivity;
			if (activity == null || !(activity is BaseCoreCompatActivity)) return default;
			
			// && binds tighter than ||, so the work runs when checking is off, or when it is on
			// and the device is connected; with checkConnectivity false, connectivityStatus is
			// never read.
			if (checkConnectivity && connectivityStatus.IsConnected() || !checkConnectivity)
			{
				ProgressDialog progressDialog = null;

				if (!progressDialogMsg.IsEmpty())
				{
					progressDialog = new ProgressDialog(activity, progressDialogMsg);
					((BaseCoreCompatActivity)activity).EnsureRunOnUiThread(() => 
					{
						if (!activity.IsDestroyed && !progressDialog.IsShowing)
						{
							progressDialog.Show();
						}	
					});
				}
				try
				{
					var result = await task();
					DismissProgressDialog(progressDialog);
					return result;
				}
				catch (Exception e)
				{
					DismissProgressDialog(progressDialog);
					// On failure, a supplied fallback replaces the toast and its result is
					// returned, and exceptions from the fallback are not caught. Without a
					// fallback, genericErrorMsg is shown, or the base offline error when it is
					// empty.
					if (fallbackOfflineTask.IsNull())
					{
						var errorMsg = genericErrorMsg.IsEmpty() ? baseOfflineError : genericErrorMsg;
						((BaseCoreCompatActivity) activity).ShowToast(errorMsg, ToastLength.Long);
						return default;
					}

					return await fallbackOfflineTask();
				}
			}
			else
			{
				// When checking is on and the device is offline, the same choice between fallback
				// and toast is made as for a failed task, and no dialog is shown.
				if (fallbackOfflineTask.IsNull())
				{
					var errorMsg = genericErrorMsg.IsEmpty() ? baseOfflineError : genericErrorMsg;
					((BaseCoreCompatActivity) activity).ShowToast(errorMsg, ToastLength.Long);
					return default;
				}

				return await fallbackOfflineTask();
			}
		}

		public void RunWithProgressDialog(string progressText, Action action)
		{
			var activity = Platform.CurrentActivity;
			if (activity == null || !(activity is BaseCoreCompatActivity)) return;

			ProgressDialog progressDialog = new ProgressDialog(activity, progressText);
			((BaseCoreCompatActivity)activity).EnsureRunOnUiThread(() => 
			{
				if (!activity.IsDestroyed && !progressDialog.IsShowing)
				{
					progressDialog.Show();
				}	
			});
			try
			{
				// The action runs on the calling thread, and the finally block closes the dialog
				// even when the action throws, letting the exception reach the caller.
				action();
			}
			finally
			{
				DismissProgressDialog(progressDialog);
			}
		}

		public async Task RunWithProgressDialog(string progressText, Func<Task> task)
		{
			var activity = Platform.CurrentActivity;
			if (activity == null || !(activity is BaseCoreCompatActivity)) return;

			ProgressDialog progressDialog = new ProgressDialog(activity, progressText);
			((BaseCoreCompatActivity)activity).EnsureRunOnUiThread(() => 
			{
				if (!activity.IsDestroyed && !progressDialog.IsShowing)
				{
					progressDialog.Show();
				}	
			});
			try
			{
				// Exceptions from the task are not caught here; they propagate after the dialog
				// has been closed.
				await task();
			}
			finally
			{
				DismissProgressDialog(progressDialog);
			}
		}

		public async Task<T> RunWithProgressDialog<T>(string progressText, Func<Task<T>> func)
		{
			var activity = Platform.CurrentActivity;
			if (activity == null || !(activity is BaseCoreCompatActivity)) return default;

			ProgressDialog progressDialog = new ProgressDialog(activity, progressText);
			((BaseCoreCompatActivity)activity).EnsureRunOnUiThread(() => 
			{
				if (!activity.IsDestroyed && !progressDialog.IsShowing)
				{
					progressDialog.Show();
				}	
			});
			try
			{
				return await func();
			}
			finally
			{
				DismissProgressDialog(progressDialog);
			}
		}
		
		/// <summary>
		/// Closes and disposes the dialog on the UI thread of whichever activity is current at this
		/// moment, which may not be the one that created it; with no current activity the dialog is
		/// left untouched. A null dialog is accepted, as when no progress message was given.
		/// </summary>
		private void DismissProgressDialog(ProgressDialog dialog)
		{
			var topActivity = Platform.CurrentActivity;

			if (topActivity == null) return;
			
			topActivity.EnsureInvokeOnUIThread(() =>
			{
				if (!topActivity.IsDestroyed && dialog is not null && dialog.IsShowing)
				{
					dialog?.Dismiss();
				}

				// Disposal runs even when the dialog is no longer showing or the activity is
				// destroyed, so the dialog is released whenever this callback executes.
				dialog?.Dispose();
			});
		}

		/// <summary>
		/// Unlike the other methods, this one still runs the task when no activity exists.
		/// </summary>
		public async Task RunWithGifLoadingAnimation(Func<Task> task, float width, float height, string progressText, string genericErrorMsg = null, bool underToolbar = false, bool showNotification = false, int identifier = 0)
		{
			var baseOfflineError = CommonStrings.BaseOfflineError;
			
			var activity = Platform.CurrentActivity;
			FullScreenAnimatedDialog progressDialog = null;

			// The dialog needs both a message and an activity, and here the activity need not be a
			// BaseCoreCompatActivity.
			if (!progressText.IsEmpty() && activity != null)
			{
				progressDialog = new FullScreenAnimatedDialog(activity);
                
				activity.EnsureInvokeOnUIThread(() =>
				{
					if (!activity.IsDestroyed)
					{
						progressDialog.DisplayFullScreenAnimatedDialog(progressText, Resource.Color.inProgressBlue, underToolbar);
					}	
				});
			}

			try
			{
				await task();
				progressDialog?.Dismiss();
			}
			catch (Exception e)
			{
				progressDialog?.Dismiss();
				var errorMsg = genericErrorMsg.IsEmpty() ? baseOfflineError : genericErrorMsg;

				// With showNotification, the error goes to the in-app notification service tagged
				// with identifier. Otherwise a toast is shown only when the activity is a
				// BaseCoreCompatActivity, so the error can pass without any message.
				if (showNotification)
				{
					InAppNotificationService.SetInAppNotificationError(errorMsg, identifier);
				}
				else
				{
					(activity as BaseCoreCompatActivity)?.ShowToast(errorMsg, ToastLength.Long);
				}
			}
		}

		public async Task<T> RunWithGifLoadingAnimation<T>(Func<Task<T>> task, float width, float height, string progressText, string genericErrorMsg = null, bool underToolbar = false, bool showNotification = false, int identifier = 0)
		{
			var baseOfflineError = CommonStrings.BaseOfflineError;
			
			var activity = Platform.CurrentActivity;
			// Unlike the non-generic overload, this one skips the task entirely when no
			// BaseCoreCompatActivity is current.
			if (activity == null || !(activity is BaseCoreCompatActivity)) return default;
			
			FullScreenAnimatedDialog progressDialog = null;

			if (!progressText.IsEmpty())
			{
				progressDialog = new FullScreenAnimatedDialog(activity);
                
				((BaseCoreCompatActivity)activity).EnsureInvokeOnUIThread(() =>
				{
					if (!activity.IsDestroyed)
					{
						progressDialog.DisplayFullScreenAnimatedDialog(progressText, Resource.Color.inProgressBlue, underToolbar);
					}	
				});
			}

			try
			{
				var result = await task();
				progressDialog?.Dismiss();
				return result;
			}
			catch (Exception e)
			{
				progressDialog?.Dismiss();
				var errorMsg = genericErrorMsg.IsEmpty() ? baseOfflineError : genericErrorMsg;

				if (showNotification)
				{
					InAppNotificationService.SetInAppNotificationError(errorMsg, identifier);
				}
				else
				{
					((BaseCoreCompatActivity) activity).ShowToast(errorMsg, ToastLength.Long);
				}
				return default;
			}
		}

		public async Task<T> RunOfflineConnectivityWithGifAnimation<T>(IConnectivityStatus connectivityStatus,
			Func<Task<T>> task, bool checkConnectivity, float width, float height,
			string progressText = null, string genericErrorMsg = null, Func<Task<T>> fallbackOfflineTask = null,
			string offLineErrorMsg = null, bool underToolbar = false)
		{
			// offLineErrorMsg overrides the base offline message, which is shown only when the
			// device is found offline and no fallback exists.
			var baseOfflineError = offLineErrorMsg.IsEmpty() ? CommonStrings.BaseOfflineError : offLineErrorMsg;
			
			var activity = Platform.CurrentActivity;
			if (activity == null || !(activity is BaseCoreCompatActivity)) return default;
			
			if (checkConnectivity && connectivityStatus.IsConnected() || !checkConnectivity)
			{
				FullScreenAnimatedDialog progressDialog = null;

				if (!progressText.IsEmpty())
				{
					progressDialog = new FullScreenAnimatedDialog(activity);
					
					activity.EnsureInvokeOnUIThread(() =>
					{
						if (!activity.IsDestroyed)
						{
							progressDialog.DisplayFullScreenAnimatedDialog(progressText, Resource.Color.inProgressBlue, underToolbar);
						}	
					});
				}
				try
				{
					var result = await task();
					progressDialog?.Dismiss();
					return result;
				}
				catch (Exception)
				{
					progressDialog?.Dismiss();
					if (fallbackOfflineTask.IsNull())
					{
						// After a failed task with no fallback, a toast appears only if
						// genericErrorMsg is given, with no base offline message used in its
						// place.
						if (!genericErrorMsg.IsEmpty())
							((BaseCoreCompatActivity) activity).ShowToast(genericErrorMsg, ToastLength.Long);
						return default;
					}

					return await fallbackOfflineTask.Invoke();
				}
			}
			else
			{
				if (fallbackOfflineTask.IsNull())
				{
					((BaseCoreCompatActivity) activity).ShowToast(baseOfflineError, ToastLength.Long);
					return default;
				}

				return await fallbackOfflineTask.Invoke();
			}
		}
	}
}
