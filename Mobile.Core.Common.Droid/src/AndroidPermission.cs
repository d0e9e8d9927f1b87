/*
 * Runs an action only once the needed Android runtime permissions are confirmed, and otherwise
 * starts a permission request, with an optional explanatory alert shown first. The caller's
 * granted and not-granted callbacks are kept on the instance because the user's answer arrives
 * after the method returns. It also builds a deferred snackbar that opens the app settings page,
 * and reports whether the Bluetooth scan and connect permissions are held.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android;
using Android.Gms.Extensions;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.Snackbar;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Interfaces;
using Mobile.Core.Utilities;
using TinyIoC;
using _Microsoft.Android.Resource.Designer;
using Color = Android.Graphics.Color;

namespace Mobile.Core.Common.Droid
{
	public class AndroidPermission : IPermissionUtility
	{
		
		/// <summary>
		/// Resolved from the TinyIoC container when the object is created, so ICommonStrings must
		/// be registered before this class is instantiated; it supplies the default alert title and
		/// button text.
		/// </summary>
		public ICommonStrings CommonStrings = TinyIoCContainer.Current.Resolve<ICommonStrings>();

		public bool IsDeterminatedLocationPermission(bool askAuthorization = true, object locationMgr = null) 
		{
			// Returns true without checking anything and ignores both arguments.
			return true;
		}
	  
		public Action PermissionsGrantedAction { get; set; }
		public Action PermissionsNotGrantedAction { get; set; }
		
		public void StartActionOrAskForPermissions(Activity activity, List<string> permissionsToCheck, int requestId, string requestDescription, Action action, Action actionForNotGranted = null, string commonAttention = null, string commonOk = null, bool shouldShowAlert = true)
		{
			// Runtime permissions exist from API 23; below that they are granted at install time,
			// so the action runs directly.
			if ((int) Build.VERSION.SdkInt < 23)
			{
				action();
				return;
			}
			
			bool actionCanBePerformed = true;

			foreach (string permission in permissionsToCheck)
			{
				// Every permission must be granted and have no pending rationale. For example,
				// with two permissions where the second is denied, the flag ends false and the
				// request path is taken.
				actionCanBePerformed = actionCanBePerformed && activity.CheckSelfPermission(permission) == Permission.Granted && !ActivityCompat.ShouldShowRequestPermissionRationale(activity, permission);
			}

			if (actionCanBePerformed)
			{
				action?.Invoke();
			}
			else
			{
				// Stored on the public properties because Android delivers the permission result
				// to the activity asynchronously, after this method has returned.
				PermissionsGrantedAction = action;
				PermissionsNotGrantedAction = actionForNotGranted; 
				if (shouldShowAlert) 
				{
					bool shouldShowOnScroll = true;

					foreach (string permission in permissionsToCheck)
					{
						// True only when every permission is denied and Android reports that a
						// rationale should be shown, which happens after the user has refused at
						// least once.
						shouldShowOnScroll = shouldShowOnScroll && (int) activity.CheckSelfPermission(permission) == PackageManager.PermissionDenied && ActivityCompat.ShouldShowRequestPermissionRationale(activity, permission);  
					}

					// The alert is shown in that rationale case or when the stored denial
					// preference is set; otherwise the system request dialog opens straight away.
					if (shouldShowOnScroll || PreferencesUtilities.GetBoolPreference("PERMISSIONS_DENIED_PREF", false))
					{
                        SimpleAlertDialog alert = new SimpleAlertDialog(activity, commonAttention ?? CommonStrings.CommonAttention, requestDescription, commonOk ?? CommonStrings.CommonOk, null, null, Android.Resource.Drawable.IcDialogAlert);
                        alert.EventDialog += (sender, e) =>
						{							
							// Only the positive button starts the request; closing the alert any
							// other way runs neither callback.
							if (e.Which == (int) DialogButtonType.Positive)
							{
								activity.RequestPermissions(permissionsToCheck.ToArray(), requestId);
							}
						};
						alert.Show(false);
					}
					else
					{
						activity.RequestPermissions(permissionsToCheck.ToArray(), requestId);	
					}
				}
				else
				{
					// With alerts turned off, the not-granted callback runs at once and no request
					// is made.
					actionForNotGranted?.Invoke();
				}
			}
		}

		/// <summary>
		/// Show a snackbar when a notification (ej: Permissions are not granted)
		///  is needed. A button action is available
		/// </summary>
		/// <param name="message">Snackbar message</param>
		/// <param name="actionButton">Text label of the button</param>
		public Action ShowSnackbarWithAction(Activity activity, string message, string actionButton)
		{
			// Checked eagerly, so a null message fails when the action is built rather than when
			// it runs.
			if (message == null)
			{
				throw new NullReferenceException("message cannot be null");
			}

			// The snackbar is created only when the returned action is invoked; if the activity is
			// null or has no content view, invoking it does nothing.
			return () => 
			{
				View rootContent = activity?.FindViewById(Android.Resource.Id.Content);
				if (rootContent != null)
				{
					Snackbar permissionSnackbar = Snackbar.Make(rootContent, message, Snackbar.LengthLong)
					  .SetAction(actionButton.ToUpper(), v => { AppInfo.ShowSettingsUI(); });

					permissionSnackbar.SetActionTextColor(activity.GetColor(Resource.Color.snackBarActionButton));
					TextView snackbarTextView = permissionSnackbar.View.FindViewById<TextView>(Resource.Id.snackbar_text);
					snackbarTextView?.SetTextColor(Color.White);
					// Lets long permission messages wrap to up to five lines.
					snackbarTextView?.SetMaxLines(5);
							
					permissionSnackbar.Show();
				}
			};

		}


		/// <summary>
		/// Check if permission to use bluetooth is granted
		/// </summary>
		public bool IsBluetoothPermissionGranted()
		{
			// BLUETOOTH_SCAN and BLUETOOTH_CONNECT are runtime permissions from Android 12 (API
			// 31, S), and both must be granted; on older versions the method returns true.
			if ((int) Build.VERSION.SdkInt >= (int) BuildVersionCodes.S)
			{
				var bluetoothScanPermissionCheck = AndroidX.Core.Content.ContextCompat.CheckSelfPermission(Microsoft.Maui.ApplicationModel.Platform.AppContext, Manifest.Permission.BluetoothScan);
				var bluetoothConnectPermissionCheck = AndroidX.Core.Content.ContextCompat.CheckSelfPermission(Microsoft.Maui.ApplicationModel.Platform.AppContext, Manifest.Permission.BluetoothConnect);	
                
                if(bluetoothScanPermissionCheck == Permission.Granted && bluetoothConnectPermissionCheck == Permission.Granted)
				    return true;
				
                return false;
			}
			return true;
		}
	}
}
