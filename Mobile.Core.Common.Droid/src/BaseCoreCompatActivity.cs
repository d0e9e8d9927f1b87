/*
 * Base activity that sets up the layout, toolbar, dependency injection and haptic feedback view in
 * OnCreate. It then offers helpers that run work behind progress dialogs or animated overlays and
 * turn failures into toasts. Subclasses supply LayoutResource and ToolbarResource. The injected
 * services are filled by TinyIoC BuildUp, so they stay null until OnCreate reaches that call. UI
 * work from the async helpers goes through EnsureRunOnUiThread. Bus subscriptions are dropped on
 * pause, and the Disposables list is disposed on destroy.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views.InputMethods;
using AndroidX.Core.Content;
using Microsoft.Maui.ApplicationModel;
using Android.Views;
using Mobile.Core.Bus;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Common.Droid.Utility.Extensions;
using Mobile.Core.Common.Droid.Views;
using Mobile.Core.Interfaces;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Mobile.Core.Common.Droid;

public abstract class BaseCoreCompatActivity : AndroidX.AppCompat.App.AppCompatActivity, IActivityLifeCycleEvents, View.IOnApplyWindowInsetsListener
{
    /// <summary>
    /// Created in OnCreate and disposed item by item in OnDestroy; resources added here are tied to
    /// the activity's lifetime.
    /// </summary>
    protected List<IDisposable> Disposables;

    /// <summary>
    /// Raised after the base handler for every activity result, so other objects can observe
    /// results without overriding OnActivityResult.
    /// </summary>
    public event EventHandler<OnActivityResultEventArgs> OnActivityResultEvent;

    /// <summary>
    /// The Inject properties are filled by TinyIoC BuildUp in OnCreate; reading them before that
    /// returns null.
    /// </summary>
    [Inject] public IConnectivityStatus ConnectivityStatus { get; set; }
    [Inject] public ILogger Logger { get; set; }
    [Inject] public BusManager BusManager { get; set; }
    [Inject] public AndroidPermission AndroidPermission { get; set; }
    [Inject] public IHapticService HapticService { get; set; }
    [Inject] public ICommonStrings CommonStrings { get; set; }

    public AndroidX.AppCompat.Widget.Toolbar Toolbar { get; set; }
    /// <summary>
    /// Setter only. It needs a toolbar in the layout, because Toolbar is null when ToolbarResource
    /// is not found.
    /// </summary>
    protected virtual int ActionBarIcon
    {
        set { Toolbar.SetNavigationIcon(value); }
    }
    protected abstract int LayoutResource { get; }
    protected abstract int ToolbarResource { get; }
    protected bool EnableScreenCapturing { get; set; }
    public View ContentView { get; private set; }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Gives the activity to MAUI Essentials so its platform APIs and the permission forwarding
        // in OnRequestPermissionsResult have a current activity.
        Platform.Init(this, savedInstanceState);
        SetContentView(LayoutResource);
        // android.R.id.content is the root container that holds the inflated layout. It is kept as
        // ContentView and later used as the haptic feedback view.
        ContentView = FindViewById(Android.Resource.Id.Content);
        Toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(ToolbarResource);

        if (Toolbar != null)
        {
            // Clears the default title text before the toolbar becomes the support action bar.
            Toolbar.Title = string.Empty;
            SetSupportActionBar(Toolbar);
            // Shows the up arrow. Its taps reach OnOptionsItemSelected as Android.Resource.Id.Home
            // and are routed to GoBack.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
        }

        // Fills this instance's Inject properties. It must come before the haptic setup that
        // follows, which reads HapticService.
        TinyIoCContainer.Current.BuildUp(this);
        Disposables = new List<IDisposable>();

        (HapticService as HapticService).SetFeedbackView(ContentView);
    }

    protected override void OnPause()
    {
        // Removes every bus subscription this activity holds, so subscriptions made in OnCreate
        // are gone after the first pause and must be made again to keep receiving.
        BusManager.UnsubscribeAll(this);
        base.OnPause();
    }

    public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
    {
        if (item.ItemId == Android.Resource.Id.Home)
        {
            GoBack();
            return true;
        }

        return base.OnOptionsItemSelected(item);
    }

    protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnumAttribute] Result resultCode, Android.Content.Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        OnActivityResultEvent?.Invoke(this, new OnActivityResultEventArgs(requestCode, resultCode, data));
    }

    /// <summary>
    /// Hardware back and the toolbar up button both go through GoBack, so overriding GoBack changes
    /// both.
    /// </summary>
    public override void OnBackPressed()
    {
        GoBack();
    }

    public virtual void GoBack()
    {
        Finish();
        // Set right after Finish so the closing screen slides out to the right while the previous
        // one slides in from the left.
        OverridePendingTransition(Resource.Animation.base_slide_in_left, Resource.Animation.base_slide_out_right);
    }

    protected void MinimizeApp()
    {
        // Moves the whole task to the background without finishing the activity.
        MoveTaskToBack(true);
    }

    #region Long running functions

    public void EnsureRunOnUiThread(Action action)
    {
        this.EnsureInvokeOnUIThread(action);
    }

    /// <summary>
    /// Resolves the string resource and delegates to the string overload.
    /// </summary>
    public Task<T> RunOfflineWithProgressDialog<T>(Func<Task<T>> task, int messageResourceId, string offlineMsg = null, Func<Task<T>> fallbackOfflineTask = null, bool checkConnectivity = false)
    {
        var message = GetString(messageResourceId);
        return RunOfflineWithProgressDialog(task, message, offlineMsg, fallbackOfflineTask, checkConnectivity);
    }

    public async Task<T> RunOfflineWithProgressDialog<T>(Func<Task<T>> task, string message = null, string offlineMsg = null, Func<Task<T>> fallbackOfflineTask = null, bool checkConnectivity = false)
    {
        // Runs the task when connectivity checking is off, or when it is on and the device reports
        // a connection. Otherwise it goes straight to the offline path without starting the task.
        if ((checkConnectivity && ConnectivityStatus.IsConnected()) || !checkConnectivity)
        {
            ProgressDialog progressDialog = null;

            // A null or empty message runs the task with no dialog; progressDialog then stays
            // null, which DismissProgressDialog accepts.
            if (!string.IsNullOrEmpty(message))
            {
                progressDialog = new ProgressDialog(this, message);
                EnsureRunOnUiThread(() =>
                {
                    // Showing is posted to the UI thread. It is skipped for a destroyed activity,
                    // because a dialog cannot be attached to a dead window, and for a dialog
                    // already on screen.
                    if (!IsDestroyed && !progressDialog.IsShowing)
                    {
                        progressDialog.Show();
                    }
                });
            }

            try
            {
                var result = await task.Invoke();
                DismissProgressDialog(progressDialog);
                return result;
            }
            catch (Exception)
            {
                DismissProgressDialog(progressDialog);
                if (fallbackOfflineTask.IsNull())
                {
                    // An empty offlineMsg falls back to the shared BaseOfflineError text.
                    var offlineText = offlineMsg.IsEmpty() ? CommonStrings.BaseOfflineError : offlineMsg;
                    ShowToast(offlineText, ToastLength.Long);
                    return default;
                }
                else
                {
                    // Exceptions from the fallback are not caught here; they reach the caller.
                    return await fallbackOfflineTask();
                }
            }
        }
        else
        {
            // Not connected gives the same outcome as a failure, but the task never starts and no
            // dialog is shown.
            if (fallbackOfflineTask.IsNull())
            {
                var offlineText = offlineMsg.IsEmpty() ? CommonStrings.BaseOfflineError : offlineMsg;
                ShowToast(offlineText, ToastLength.Long);
                return default;
            }
            else
            {
                return await fallbackOfflineTask();
            }
        }
    }

    /// <summary>
    /// Can be called from background threads, since the toast is posted to the UI thread.
    /// </summary>
    public void ShowToast(string message, ToastLength length)
    {
        EnsureRunOnUiThread(() =>
        {
            Toast.MakeText(this, message, length).Show();
        });
    }

    /// <summary>
    /// Swallows all exceptions. OAuthException shows a short force-logout toast and anything else
    /// shows the long offline toast. Both return default(T), so callers cannot tell a failure from
    /// a default result.
    /// </summary>
    public async Task<T> RunOffline<T>(Func<Task<T>> task)
    {
        try
        {
            return await task();
        }
        catch (OAuthException)
        {
            EnsureRunOnUiThread(() =>
            {
                Toast.MakeText(this, CommonStrings.BaseForceLogout, ToastLength.Short).Show();
            });
        }
        catch (Exception)
        {
            EnsureRunOnUiThread(() =>
            {
                Toast.MakeText(this, CommonStrings.BaseOfflineError, ToastLength.Long).Show();
            });
        }

        return default;
    }

    public Task<T> RunTaskOffLine<T>(Func<Task<T>> task, int genericErrorMessage)
    {
        var genericError = GetString(genericErrorMessage);
        return RunTaskOffLine(task, genericError);
    }
    /// <summary>
    /// Works like RunOffline, but the generic failure toast shows the given message, and no toast
    /// appears at all when the message is null or empty.
    /// </summary>
    public async Task<T> RunTaskOffLine<T>(Func<Task<T>> task, string genericErrorMessage = null)
    {
        try
        {
            return await task();
        }
        catch (OAuthException)
        {
            EnsureRunOnUiThread(() =>
            {
                Toast.MakeText(this, CommonStrings.BaseForceLogout, ToastLength.Short).Show();
            });
        }
        catch (Exception)
        {
            if (!string.IsNullOrEmpty(genericErrorMessage))
            {
                EnsureRunOnUiThread(() =>
                {
                    Toast.MakeText(this, genericErrorMessage, ToastLength.Long).Show();
                });
            }
        }

        return default;
    }

    public void RunWithProgressDialog(int messageResourceId, Action action)
    {
        RunWithProgressDialog(GetString(messageResourceId), action);
    }

    /// <summary>
    /// The finally block asks for the dialog to be dismissed even when action throws; the exception
    /// still reaches the caller.
    /// </summary>
    public void RunWithProgressDialog(string message, Action action)
    {
        var progressDialog = new ProgressDialog(this, message);
        EnsureRunOnUiThread(() =>
        {
            if (!IsDestroyed && !progressDialog.IsShowing)
            {
                progressDialog.Show();
            }
        });
        try
        {
            action();
        }
        finally
        {
            DismissProgressDialog(progressDialog);
        }
    }

    public Task RunWithProgressDialog(int messageResourceId, Func<Task> task)
    {
        return RunWithProgressDialog(GetString(messageResourceId), task);
    }

    /// <summary>
    /// Awaits the task and asks for dismissal in finally, so a failure dismisses the dialog and
    /// then propagates.
    /// </summary>
    public async Task RunWithProgressDialog(string message, Func<Task> task)
    {
        var progressDialog = new ProgressDialog(this, message);
        EnsureRunOnUiThread(() =>
        {
            if (!IsDestroyed && !progressDialog.IsShowing)
            {
                progressDialog.Show();
            }
        });
        try
        {
            await task();
        }
        finally
        {
            DismissProgressDialog(progressDialog);
        }
    }

    public Task<T> RunWithProgressDialog<T>(int messageResourceId, Func<Task<T>> func)
    {
        return RunWithProgressDialog(GetString(messageResourceId), func);
    }

    public async Task<T> RunWithProgressDialog<T>(string progressText, Func<Task<T>> func)
    {
        var progressDialog = new ProgressDialog(this, progressText);
        EnsureRunOnUiThread(() =>
        {
            if (!IsDestroyed && !progressDialog.IsShowing)
            {
                progressDialog.Show();
            }
        });
        // Starts as default so the variable is assigned on every path. If func throws, the
        // exception propagates and result is never returned.
        var result = default(T);
        try
        {
            result = await func();
        }
        finally
        {
            DismissProgressDialog(progressDialog);
        }

        return result;

    }

    /// <summary>
    /// Shows a full-screen animated overlay in the in-progress colour, optionally kept below the
    /// toolbar, while action runs. It is dismissed in finally, even when action fails.
    /// </summary>
    public void RunWithLottieLoadingAnimation(float width, float height, bool underToolbar, string progressText, Action action)
    {
        var progressDialog = new FullScreenAnimatedDialog(this);
        EnsureRunOnUiThread(() =>
        {
            if (!IsDestroyed)
            {
                progressDialog.DisplayFullScreenAnimatedDialog(progressText, Resource.Color.inProgressBlue, underToolbar);
            }
        });
        try
        {
            action();
        }
        finally
        {
            progressDialog.Dismiss();
        }
    }

    /// <summary>
    /// Async counterpart that keeps the overlay up until the awaited task completes or throws.
    /// </summary>
    public async Task RunWithLottieLoadingAnimation(float width, float height, bool underToolbar, string progressText, Func<Task> task)
    {
        var progressDialog = new FullScreenAnimatedDialog(this);
        EnsureRunOnUiThread(() =>
        {
            if (!IsDestroyed)
            {
                progressDialog.DisplayFullScreenAnimatedDialog(progressText, Resource.Color.inProgressBlue, underToolbar);
            }
        });
        try
        {
            await task();
        }
        finally
        {
            progressDialog.Dismiss();
        }
    }

    /// <summary>
    /// Builds the toast from the given activity's context, but still posts it through this
    /// activity's UI-thread helper.
    /// </summary>
    protected void ShowToast(BaseCoreCompatActivity baseCoreCompatActivity, string message, ToastLength length)
    {
        EnsureRunOnUiThread(() =>
        {
            Toast.MakeText(baseCoreCompatActivity, message, length).Show();
        });
    }

    /// <summary>
    /// Accepts null. Dismiss runs only while the activity is alive and the dialog is showing.
    /// Dispose runs in every case, so a dialog passed here cannot be shown again.
    /// </summary>
    protected void DismissProgressDialog(ProgressDialog dialog)
    {
        EnsureRunOnUiThread(() =>
        {
            if (!IsDestroyed && dialog != null && dialog.IsShowing)
            {
                dialog?.Dismiss();
            }

            dialog?.Dispose();
        });
    }
    #endregion

    #region Helper functions
    /// <summary>
    /// Uses ContextCompat for a lookup that works across API levels, and wraps the packed ARGB int
    /// in an Android Color.
    /// </summary>
    public Color GetColor(int id)
    {
        return new Color(ContextCompat.GetColor(this, id));
    }

    public Drawable GetDrawable(int id)
    {
        return ContextCompat.GetDrawable(this, id);
    }

    /// <summary>
    /// Converts density-independent pixels with the current display density and truncates. For
    /// example, 16 dp at density 2.0 gives 32 px, and 3 dp at 1.5 gives 4.5, which is cast to 4.
    /// </summary>
    public int DipsToPixels(int dps)
    {
        return (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, dps, Resources.DisplayMetrics);
    }

    public void HiddenKeyboard(View v)
    {
        // Hides the soft keyboard for the window that v belongs to, so v needs to be attached to
        // that window.
        InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
        inputMethodManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
    }

    public void ToggleKeyboard()
    {
        InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
        // Toggles the keyboard: it is shown if hidden and hidden if shown, with the forced flag on
        // showing.
        inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.None);
    }
    #endregion

    #region SoftInput 
    /// <summary>
    /// After base teardown, disposes everything registered in Disposables and recycles the cached
    /// bitmaps whose entries were removed. Disposables must have been created in OnCreate.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Disposables.ForEach(x => x.Dispose());
        CacheBitmapUtility.RecycleRemovedEntry();
    }

   
    /// <summary>
    /// For AdjustResize on API 30 and later, the window stops fitting system windows and the parent
    /// view pads itself from insets in OnApplyWindowInsets. Below API 30 the window's resize mode
    /// is set, and the listener is still attached. Other modes go to the window directly.
    /// parentViewId must name a view of type T in the current layout.
    /// </summary>
    public void ApplySoftInpuModeToScreen<T>(int parentViewId, SoftInput mode = SoftInput.AdjustResize) where T : View
    {
        if (mode == SoftInput.AdjustResize)
        {
            if ((int)Build.VERSION.SdkInt >= 30)
            {
                Window.SetDecorFitsSystemWindows(false);
            }
            else
            {
                Window.SetSoftInputMode(mode);
            }

            FindViewById<T>(parentViewId).SetOnApplyWindowInsetsListener(this);
        }
        else
        {
            Window.SetSoftInputMode(mode);
        }
    }
    #endregion

    /// <summary>
    /// On API 30 and later, pads v on the left, top and right by the system bars. At the bottom it
    /// uses the keyboard height while the keyboard is open, else the bottom bar. For example, with
    /// a 48 px navigation bar and an 800 px keyboard the bottom padding is 800; with the keyboard
    /// closed it is 48. Below API 30 the insets pass through untouched.
    /// </summary>
    public WindowInsets OnApplyWindowInsets(View v, WindowInsets insets)
    {
        if ((int)Build.VERSION.SdkInt >= 30)
        {
            var bottom = insets.GetInsets(WindowInsets.Type.Ime()).Bottom;

            var systemBars = insets.GetInsets(WindowInsets.Type.SystemBars());

            // Set layout padding based on system bars as they might overlap the container.
            v.SetPadding(
                systemBars.Left,
                systemBars.Top,
                systemBars.Right,
                bottom == 0 ? systemBars.Bottom : bottom);

            // Return the insets once they have been applied to let child views use them (if needed).
            return insets;
        }
        
        
        return insets;
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
    {
        // Forwards the result to MAUI Essentials first so its pending permission requests can
        // complete, then to the base activity.
        Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }
}
