/*
 * Fills the shared TinyIoC container with the app's services in one pass, so that later resolves
 * and BuildUp calls anywhere in the app find them. Nearly every entry is a singleton: the
 * container creates one instance on first resolve and hands out that same instance afterwards.
 * Registration itself builds nothing, so the order of these lines does not decide construction
 * order; each constructor's dependencies are resolved when the type is first requested.
 * Interface-to-class pairs decide which implementation callers receive, and concrete-only entries
 * are resolved by their own type.
 */
using Mobile.Core.CheckScanner.Common.FTNI;
using Mobile.Core.CheckScanner.Common.Interfaces;
using Mobile.Core.Forms.Common.Interfaces;
using Mobile.Core.Interfaces;
using Veltenex.Mobile.Core.Managers.Appointment;
using Veltenex.Mobile.Core.Managers.CheckScanner;
using Veltenex.Mobile.Core.Managers.ClientBoundMsg;
using Veltenex.Mobile.Core.Managers.CreditCards;
using Veltenex.Mobile.Core.Managers.Database;
using Veltenex.Mobile.Core.Managers.Dashboard;
using Veltenex.Mobile.Core.Managers.Document;
using Veltenex.Mobile.Core.Managers.Document.Database;
using Veltenex.Mobile.Core.Managers.LookUp;
using Veltenex.Mobile.Core.Managers.PushNotification;
using Veltenex.Mobile.Core.Managers.Order.Payments;
using Veltenex.Mobile.Core.Managers.Note;
using Veltenex.Mobile.Core.Managers.Items;
using Veltenex.Mobile.Core.Managers.PurchaseOrders;
using Veltenex.Mobile.Core.Managers.Systems;
using Veltenex.Mobile.Core.Managers.Signature;
using Veltenex.Mobile.Core.Managers.Preferences;
using Veltenex.Mobile.Core.Managers.SessionStorageManager;
using Veltenex.Mobile.Core.Managers.SmDebug;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.Managers.Language;
using Veltenex.Mobile.Core.Managers.Form;
using Veltenex.Mobile.Core.Managers.Form.Lookups;
using Veltenex.Mobile.Core.Resources;
using Veltenex.Mobile.Core.Managers.WorkOrder;
using Veltenex.Mobile.Core.ServerAccess;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.Services;
using Veltenex.Mobile.Core.Services.Forms;
using Veltenex.Mobile.Core.Services.Login;
using Veltenex.Mobile.Core.Services.Permissions;
using Veltenex.Mobile.Core.Services.Scanner;
using Veltenex.Mobile.Core.Utils;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Order.Abstract;
using Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Helpers;
using Veltenex.Mobile.Core.ViewModels.Appointment.Abstract;
using TinyIoC;
using Mobile.Core.Bus;
using Mobile.Core.DL;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;

namespace Veltenex.Mobile.Core
{
	/// <summary>
	/// RegisterInjections has to run before the first resolve, because an interface asked for
	/// before it is registered cannot be resolved by the container.
	/// </summary>
	public static class Bootstrap
	{
		/// <summary>
		/// Registers all the injections available to be used throughout the app.
		/// </summary>
		public static void RegisterInjections()
		{
			// TinyIoCContainer.Current is the process-wide container. RunWithConnectivityVeltenex
			// calls BuildUp on it too, so anything registered here is visible to that property
			// injection.
			var container = TinyIoCContainer.Current;

			// Registering a type again in TinyIoC replaces the earlier registration, so calling
			// this method twice swaps registrations instead of adding duplicates.
			container.Register<LoginProxy>().AsSingleton();
			container.Register<IConfiguration, Configuration>().AsSingleton();

			container.Register<ILogger, Logger>().AsSingleton();
			container.Register<PersistentClient>().AsSingleton();
			container.Register<DatabaseProxy>().AsSingleton();
			// As singletons, every consumer that resolves the hub or BusManager gets the same
			// instance.
			container.Register<ITinyMessengerHub, TinyMessengerHub>().AsSingleton();
			container.Register<BusManager>().AsSingleton();

			container.Register<IRestClient, AuthRestClient>().AsSingleton();
			container.Register<IDatabaseManager, DatabaseManager>().AsSingleton();
			container.Register<ILanguageManager, LanguageManager>().AsSingleton();
			container.Register<ILoginFacade, LoginFacade>().AsSingleton();
			container.Register<IUserManager, UserManager>().AsSingleton();
			container.Register<ILookUpManager, LookUpManager>().AsSingleton();
			container.Register<IDashBoardManager, DashBoardManager>().AsSingleton();
			container.Register<IAppointmentManager, AppointmentManager>().AsSingleton();
			container.Register<IWorkOrderManager, WorkOrderManager>().AsSingleton();
			container.Register<IServiceHistoryManager, ServiceHistoryManager>().AsSingleton();
			container.Register<INoteManager, NoteManager>().AsSingleton();
			container.Register<IMobilePreferencesManager, MobilePreferencesManager>().AsSingleton();
			container.Register<OrderActionItemsProvider>().AsSingleton();
			container.Register<ISmSessionStorage, SmSessionStorage>().AsSingleton();
			container.Register<DashBoardProxy>().AsSingleton();
			container.Register<WorkOrderProxy>().AsSingleton();
			container.Register<PaymentProxy>().AsSingleton();
			container.Register<IActionSheetService, ActionSheetService>().AsSingleton();

			container.Register<IDocumentsFacade, DocumentsFacade>().AsSingleton();
			container.Register<IDocumentManager, DocumentManager>().AsSingleton();
			container.Register<ICoreDocumentFilesystemManager, CoreDocumentFilesystemManager>().AsSingleton();
			container.Register<ClientBoundMessageProxy>().AsSingleton();
			container.Register<IClientBoundMessageManager, ClientBoundMessageManager>().AsSingleton();
			container.Register<IClientBoundMessageProcessor, ClientBoundMessageProcessor>().AsSingleton();
			container.Register<PushNotificationRegisterProxy>().AsSingleton();
			container.Register<IPushNotificationManager, PushNotificationManager>().AsSingleton();
			container.Register<ISignaturesManager, SignaturesManager>().AsSingleton();
			container.Register<IOrderPaymentsManager, OrderPaymentsManager>().AsSingleton();
			container.Register<ICreditCardsManager, CreditCardsManager>().AsSingleton();
			// RunWithConnectivityVeltenex fills its own IRunWithConnectivity property from this
			// container in its constructor, so that interface has to be resolvable by the time
			// this singleton is first requested.
			container.Register<RunWithConnectivityVeltenex>().AsSingleton();
			container.Register<IItemsManager, ItemsManager>().AsSingleton();
			container.Register<ISystemsManager, SystemsManager>().AsSingleton();
			container.Register<DebugManager>().AsSingleton();
			// Callers that ask for FTNIManager receive an SmFTNIManager.
			container.Register<FTNIManager, SmFTNIManager>().AsSingleton();
			container.Register<ICheckScannerFacade, CheckScannerFacade>().AsSingleton();
			container.Register<ICheckScannerContext, CheckScannerContext>().AsSingleton();
			container.Register<ICheckScannerStrings, CheckScannerStrings>().AsSingleton();
			container.Register<OrderStatusCache>().AsSingleton();
			container.Register<AppointmentStatusCache>().AsSingleton();
			container.Register<LocationReader>().AsSingleton();
			// Whoever resolves IPermissionUtility gets GeolocationPermissionsStub, shared as a
			// single instance.
			container.Register<IPermissionUtility, GeolocationPermissionsStub>().AsSingleton();
			container.Register<WorkListCoordinator>().AsSingleton();
			container.Register<FileCompressor>().AsSingleton();
			container.Register<IVideoCompressorConstants, VideoCompressorConstants>().AsSingleton();
			container.Register<IFormsManager, FormsManager>().AsSingleton();
			// FormsLookupManager is registered against itself, which behaves like the single-type
			// registrations: it is resolved by its own type and shared as one instance.
			container.Register<FormsLookupManager, FormsLookupManager>().AsSingleton();
			container.Register<IFormsStrings, FormsStrings>().AsSingleton();
			container.Register<ICommonStrings, CoreCommonStrings>().AsSingleton();

			container.Register<IPurchaseOrdersManager, PurchaseOrdersManager>().AsSingleton();
			// Without AsSingleton, TinyIoC's default for a concrete class is multi-instance, so
			// each resolve of PoPhotoHelper builds a new object.
			container.Register<PoPhotoHelper>();
		}
	}
}
