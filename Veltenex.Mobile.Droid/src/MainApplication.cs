/*
 * Sets up dependencies once per process. After the base OnCreate, Bootstrap registers into
 * TinyIoC, and this method then adds the Android implementations to TinyIoCContainer.Current. Most
 * are singletons created on first Resolve, but the secure store and the dialog are registered as
 * ready-built instances. Order matters at the end: the dialog and the crash reporter resolve
 * ILogger, IConfiguration, IRayGun and IUserManager. Those must already be registered when those
 * lines run.
 */
using Android.App;
using Android.Runtime;
using Mobile.Core.Common.Droid;
using Mobile.Core.Common.Droid.Security;
using Mobile.Core.Common.Droid.Services;
using Mobile.Core.Common.Droid.Services.ActionSheet;
using Mobile.Core.Common.Droid.Services.ActionSheet.Configuration;
using Mobile.Core.Common.Droid.Services.ActionSheet.IconResolver;
using Mobile.Core.Common.Droid.Utility;
using Mobile.Core.Interfaces;
using Mobile.Core.Mvvm.Common.Bindings.Services;
using Mobile.Core.Mvvm.Common.Interfaces;
using Mobile.Core.Mvvm.Common.Services;
using Mobile.Core.Mvvm.Droid.Bindings.Services;
using Mobile.Core.Mvvm.Droid.Services;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.ActionSheet;
using Mobile.Core.Utilities.Biometric;
using Mobile.Core.Utilities.InAppNotification;
using Mobile.Core.Utilities.RadioButtonDialog;
using TinyIoC;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Services.ActionSheet;
using Veltenex.Mobile.Core.Services.Permissions;
using Veltenex.Mobile.Core.ViewModels.Order.Signatures;
using Veltenex.Mobile.Droid.Services;
using Veltenex.Mobile.Droid.Services.ActionSheet;
using Dialog = Mobile.Core.Common.Droid.Utility.Dialog;

namespace Veltenex.Mobile.Droid;

/// <summary>
/// The app's Application: registers the shared services and then their Android implementations.
/// </summary>
[Application]
public class MainApplication : Application
{
    /// <summary>
    /// Android's runtime uses this (IntPtr, JniHandleOwnership) constructor to create the
    /// Application from Java; it adds nothing of its own.
    /// </summary>
    public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();

        Bootstrap.RegisterInjections();

        // TinyIoCContainer.Current is a static, process-wide container, and every registration
        // below goes into it.
        var container = TinyIoCContainer.Current;
        // AsSingleton makes TinyIoC create one instance on first resolve and return that same
        // instance afterwards.
        container.Register<IMvvmStrings, MvvmStrings>().AsSingleton();
        container.Register<BaseTargetBindingsFactory, AndroidTargetBindingsFactory>().AsSingleton();
        container.Register<IRayGun, RayGunUtil>().AsSingleton();
        container.Register<IHttpClientHandlerFactory, AndroidHttpClientHandlerFactory>().AsSingleton();
        container.Register<IVideoCompressor, VideoCompressor>().AsSingleton();
        container.Register<IToast, AndroidToast>().AsSingleton();
        container.Register<IPathUtility, PathUtility>().AsSingleton();
        container.Register<IConnectivityStatus, AndroidConnectivityStatus>().AsSingleton();
        container.Register<IRunWithConnectivity, AndroidRunWithConnectivity>().AsSingleton();
        container.Register<IGeoLocation, GeoLocation>().AsSingleton();
        container.Register<IActionSheet, ActionSheet>().AsSingleton();
        container.Register<IActionSheetConfiguration, ActionSheetConfiguration>().AsSingleton();
        container.Register<IActionSheetIconResolver, ActionSheetIconResolver>().AsSingleton();
        container.Register<IHapticService, HapticService>().AsSingleton();
        container.Register<IPreference, SPreferences>().AsSingleton();
        // KeystoreWrapper is built here with the Application as its context and registered as an
        // instance, so it exists from startup rather than from first use.
        container.Register<ISecureStore>(new KeystoreWrapper(this));
        container.Register<ISupportInformation, SupportInformation>().AsSingleton();
        container.Register<IUserContactUtils, UserContactUtil>().AsSingleton();
        container.Register<IVideoUtility, VideoUtility>().AsSingleton();
        container.Register<ILocalNotificationCenter, LocalNotificationCenter>().AsSingleton();
        container.Register<ICoreMediaPicker, CoreDroidMediaPicker>().AsSingleton();
        container.Register<ICultureInfoUtility, CultureInfoUtility>().AsSingleton();
        container.Register<IAnalytics, Analytics>().AsSingleton();
        container.Register<IPickerDialog, PickerDialog>().AsSingleton();
        container.Register<IRadioButtonDialog, RadioButtonDialog>().AsSingleton();
        container.Register<IInAppNotificationService, InAppNotificationService>().AsSingleton();
        container.Register<IBiometric, Biometric>().AsSingleton();
        container.Register<ICoreFileInfoService, CoreFileInfoService>().AsSingleton();
        container.Register<IThumbnailService, ThumbnailService>().AsSingleton();
        container.Register<IWebBrowser, WebBrowser>().AsSingleton();
        // TextModalSheet, SmPermissionService and SignaturePreviewService are this app's Android
        // classes behind interfaces declared in Veltenex.Mobile.Core, registered alongside the
        // library services above.
        container.Register<ITextModalSheet, TextModalSheet>().AsSingleton();
        container.Register<ISMPermissionService, SmPermissionService>().AsSingleton();
        container.Register<ISignaturePreviewService, SignaturePreviewService>().AsSingleton();
        // Dialog is constructed right away, which resolves ILogger at this point, so ILogger must
        // already be registered when this line runs.
        container.Register<IDialog>(new Dialog(container.Resolve<ILogger>(), 0));
        // Crash reports use the Android key and carry the last logged-in employee.
        container.Resolve<IRayGun>().Init(container.Resolve<IConfiguration>().RayGunKeyAndroid, () => container.Resolve<IUserManager>().GetLastLoggedInUser()?.Username);
    }
}
