using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Mobile.Core.DL;
using Mobile.Core.Mvvm.Common.Navigation;
using Mobile.Core.Mvvm.Common.ViewModels;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using TinyIoC;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Database;
using Veltenex.Mobile.Core.Managers.User;
using Veltenex.Mobile.Core.ServerAccess.Proxies;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home;
using Veltenex.Mobile.Core.ViewModels.Dashboard.Home.Abstract;
using Veltenex.Mobile.Core.ViewModels.Navigation;
using Veltenex.StubServer;
using Xunit;

// DatabaseProxy and RestDatabaseProxy keep one static connection each, so tests that open databases must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veltenex.Tests.App;

/// <summary>
/// The app as Bootstrap joins it against the stand-in server on a free 127.0.0.1 port, with its databases and
/// documents in a temporary folder and test doubles for what only Android registers.
/// </summary>
public sealed class AppFixture : IDisposable
{
    private readonly WebApplication Server;

    /// <summary>
    /// The stand-in server's data, for what the app sends but never reads back (lock it while reading).
    /// </summary>
    public static Store ServerData { get; private set; }

    /// <summary>
    /// Runs what the user does while the stand-in server is unavailable (it answers 503 meanwhile).
    /// </summary>
    public static async Task WhileServerDownAsync(Func<Task> action)
    {
        ServerData.Unavailable = true;
        try { await action(); }
        finally { ServerData.Unavailable = false; }
    }

    public AppFixture()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Server = ServerHost.Start(port);
        ServerData = (Store)Server.Services.GetService(typeof(Store));
        Environment.SetEnvironmentVariable("VELTENEX_BASE_URL", $"http://127.0.0.1:{port}/");
        Environment.SetEnvironmentVariable("VELTENEX_CBM_URL", $"http://127.0.0.1:{port}");
        Environment.SetEnvironmentVariable("VELTENEX_FTNI_URL", $"http://127.0.0.1:{port}");

        // A static injected property keeps the manager of the app an earlier test started; this container fills it again.
        Veltenex.Mobile.Core.Managers.PushNotification.PushNotificationManager.ClientBoundMessageManager = null;
        Bootstrap.RegisterInjections();
        // A static [Inject] is filled once per process: drop the manager an earlier test's registrations left in it.
        global::Veltenex.Mobile.Core.Managers.PushNotification.PushNotificationManager.ClientBoundMessageManager = null;
        var container = TinyIoCContainer.Current;
        container.Register(Fake.Of<IPathUtility>(Directory.CreateTempSubdirectory("veltenex-app").FullName));
        foreach (var type in AndroidOnly)
            typeof(Fake).GetMethod(nameof(Fake.Register)).MakeGenericMethod(type).Invoke(null, []);
        container.Register<ISupportInformation>(new global::Mobile.Core.Common.Droid.Services.SupportInformation()); // Mobile.Core.Common.Droid's, on the Android stand-in
        container.Register<ICoreMediaPicker>(new global::Mobile.Core.Common.Droid.Services.CoreDroidMediaPicker()); // Android's own; picks what the test queues
        container.Resolve<IDatabaseManager>().CreateDatabaseAsync().Wait();
    }

    /// <summary>
    /// Interfaces that the Android app registers in MainApplication.
    /// </summary>
    public static readonly Type[] AndroidOnly =
    [
        typeof(ISecureStore), typeof(IPreference), typeof(IConnectivityStatus), typeof(IHttpClientHandlerFactory),
        typeof(IGeoLocation), typeof(global::Mobile.Core.Utilities.ActionSheet.IActionSheet),
        typeof(Veltenex.Mobile.Core.Services.ActionSheet.ITextModalSheet), typeof(Veltenex.Mobile.Core.Services.Permissions.ISMPermissionService),
        typeof(IVideoCompressor), typeof(IAnalytics), typeof(IRayGun), typeof(IDialog),
        typeof(ICoreMediaPicker), typeof(IRunWithConnectivity), typeof(IToast), typeof(IUserContactUtils),
        typeof(global::Mobile.Core.Utilities.RadioButtonDialog.IRadioButtonDialog), typeof(global::Mobile.Core.Mvvm.Common.Services.IWebBrowser),
        typeof(global::Mobile.Core.Utilities.InAppNotification.IInAppNotificationService), typeof(IPickerDialog), typeof(ICoreFileInfoService),
        typeof(Veltenex.Mobile.Core.ViewModels.Order.Signatures.ISignaturePreviewService)
    ];

    public static T Resolve<T>() where T : class => TinyIoCContainer.Current.Resolve<T>();

    /// <summary>
    /// Runs a screen's action and returns the last navigation it asked for (null for none).
    /// </summary>
    public static async Task<NavigationArgs> NavigatedAsync(INavigationViewModel screen, Func<Task> action)
    {
        NavigationArgs navigation = null;
        EventHandler<NavigationArgs> handler = (_, e) => navigation = e;
        screen.NavigationEvent += handler;
        try { await action(); }
        finally { screen.NavigationEvent -= handler; }
        return navigation;
    }

    public static Task<NavigationArgs> NavigatedAsync(INavigationViewModel screen, Action action)
        => NavigatedAsync(screen, () => { action(); return Task.CompletedTask; });

    /// <summary>
    /// Opens a screen's view model as the page base does: resolved (its constructor builds it up), Param set from
    /// the navigation parameter, then InitializeAsync.
    /// </summary>
    public static async Task<T> Open<T>(object param = null) where T : class, IBasePageViewModel
    {
        var viewModel = Resolve<T>();
        if (param != null)
            (typeof(T).GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPageParameter<>)
                && i.GenericTypeArguments[0] == param.GetType()) ?? typeof(T)).GetProperty("Param").SetValue(viewModel, param);
        await viewModel.InitializeAsync();
        return viewModel;
    }

    /// <summary>
    /// Logs the technician in through the login facade unless the session is already theirs.
    /// </summary>
    public static async Task LogInAsync(string user = "TECH1", string password = "dana123")
    {
        if (Resolve<IUserManager>().GetCurrentSession()?.Username == user)
            return;
        Assert.True((await Resolve<ILoginFacade>().LoginAsync("100", user, password)).Success);
    }

    /// <summary>
    /// A home tab as the technician sees it after the home screen has loaded today's work list.
    /// </summary>
    public static async Task<T> WorkListAsync<T>() where T : HomeSubPageViewModel<HomeItemViewModel>
    {
        await LogInAsync();
        var page = await Open<T>();
        using (await Open<HomeViewModel>())
            await Until(() => page.ItemsCollection.Count > 1);
        return page;
    }

    /// <summary>
    /// Taps a list item and returns where the list asks to navigate.
    /// </summary>
    public static async Task<NavigationArgs> SelectAsync<T>(SMBaseFeedViewModel<T> page, T item) where T : SMFeedItemViewModel
    {
        NavigationArgs navigation = null;
        page.NavigationEvent += (_, e) => navigation = e;
        await page.ItemSelectedCommand.ExecuteAsync(item);
        return navigation;
    }

    /// <summary>
    /// Waits (at most 10 s) until the persistent client has sent every queued write.
    /// </summary>
    public static Task FlushedAsync()
    {
        var client = Resolve<PersistentClient>();
        return Until(() => client.QueueCount == 0 && client.BusStatus != BusStatus.Running);
    }

    /// <summary>
    /// Waits (at most 10 s) until the condition holds (a list that a screen is still refilling reads as not yet).
    /// </summary>
    public static async Task Until(Func<bool> condition)
    {
        bool Met() { try { return condition(); } catch (InvalidOperationException) { return false; } }
        for (var i = 0; i < 100 && !Met(); i++)
            await Task.Delay(100);
        Assert.True(Met());
    }

    /// <summary>
    /// Runs the Android stand-in's main queue (activities start and close there) with the services MainApplication adds;
    /// the test thread then goes on as a test.
    /// </summary>
    public static void RunMainQueue()
    {
        TinyIoCContainer.Current.Register<IHapticService, global::Mobile.Core.Common.Droid.Utility.HapticService>().AsSingleton();
        TinyIoCContainer.Current.Register<IThumbnailService, global::Mobile.Core.Common.Droid.Utility.ThumbnailService>().AsSingleton();
        TinyIoCContainer.Current.Register<global::Mobile.Core.Mvvm.Common.Bindings.Services.BaseTargetBindingsFactory, global::Mobile.Core.Mvvm.Droid.Bindings.Services.AndroidTargetBindingsFactory>().AsSingleton();
        var context = SynchronizationContext.Current;
        Android.OS.MainQueue.RunUntilIdle();
        SynchronizationContext.SetSynchronizationContext(context);
    }

    /// <summary>
    /// The GUID the stand-in server's seed gives to "#tag".
    /// </summary>
    public static Guid Seeded(string tag) => Guid.Parse(Store.Tag(tag));

    /// <summary>
    /// Logs in, lets the home screen load today's work list and stores the seeded order "#tag" on the device as the
    /// work list does; returns its id.
    /// </summary>
    public static async Task<Guid> OrderOnDeviceAsync(string tag, string user = "TECH1", string password = "dana123")
    {
        await LogInAsync(user, password);
        var pendings = await Open<PendingsViewModel>();
        using (await Open<HomeViewModel>())
            await Until(() => pendings.ItemsCollection.Count > 1);
        await Resolve<Veltenex.Mobile.Core.Managers.WorkOrder.IWorkOrderManager>().DownloadWorkOrdersDetailAsync([Seeded(tag)]);
        return Seeded(tag);
    }

    /// <summary>
    /// The routes the screen asks to open, in order.
    /// </summary>
    public static List<NavigationRoutes> Routes(INavigationViewModel screen)
    {
        var routes = new List<NavigationRoutes>();
        screen.NavigationEvent += (_, e) => routes.Add(e.NavigationRoute);
        return routes;
    }

    /// <summary>
    /// The order as the server holds it once every queued write is sent.
    /// </summary>
    public static async Task<WorkOrderDetail> ServerOrderAsync(Guid orderId)
    {
        await FlushedAsync();
        return (await Resolve<WorkOrderProxy>().GetWorkOrderDetailAsync([orderId])).Data.Single();
    }

    public void Dispose()
    {
        Resolve<PersistentClient>().Stop();
        Server.StopAsync().Wait();
    }
}

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture>
{
}

/// <summary>
/// Test double: calls are recorded; a Run… call runs the work it is handed; a call whose result is an optional value, an enum or a class takes the next answer of that type;
/// other calls return defaults (true for bool); Save/Store calls keep their value for the Get/Retrieve calls with
/// the same key, Remove drops it; paths lie under Root, files at given paths are real, and HTTP handlers are real.
/// </summary>
public class Fake : DispatchProxy
{
    public static readonly List<(string Method, object[] Args)> Calls = new();
    public static readonly Queue<object> Answers = new();
    private readonly Dictionary<string, object> Values = new();
    private string Root;

    public static T Of<T>(string root = null) where T : class
    {
        var fake = Create<T, Fake>();
        ((Fake)(object)fake).Root = root;
        return fake;
    }

    public static void Register<T>() where T : class => TinyIoCContainer.Current.Register(Of<T>());

    /// <summary>
    /// The arguments of each recorded call of the method, oldest first.
    /// </summary>
    public static object[][] Called(string method)
    {
        lock (Calls)
            return Calls.Where(c => c.Method == method).Select(c => c.Args).ToArray();
    }

    public static void ClearCalls()
    {
        lock (Calls)
            Calls.Clear();
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        lock (Calls)
            Calls.Add((method.Name, args));
        if (method.Name.StartsWith("Run") && args.OfType<Delegate>().FirstOrDefault() is { } work)
            return work.DynamicInvoke();
        object result = null;
        var key = args.Length > 0 ? args[0]?.ToString() : null;
        var type = method.ReturnType;
        var inner = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>) ? type.GenericTypeArguments[0] : type;
        if (method.Name is "GetPath" or "GetAbsolutePath")
            result = Directory.CreateDirectory(Path.Combine(Root, key)).FullName + (args.Length > 1 ? "/" + args[1] : "");
        else if (Root != null && args.Length == 3 && args[0] is not DocumentPaths && args[1] is DocumentPaths folder) // into a folder under Root
        {
            result = Path.Combine(Directory.CreateDirectory(Path.Combine(Root, folder.ToString())).FullName, (string)args[2]);
            if (args[0] is string text && method.Name == "CreateFile")
                File.WriteAllText((string)result, text);
            else
                typeof(IPathUtility).GetMethods().Single(m => m.Name == method.Name && m.GetParameters() is [var from, { ParameterType: var to }]
                        && from.ParameterType.IsInstanceOfType(args[0]) && to == typeof(string))
                    .Invoke(new global::Mobile.Core.Common.Droid.PathUtility(), [args[0], result]);
        }
        else if (Root != null && !args.OfType<DocumentPaths>().Any())
            result = method.Invoke(new global::Mobile.Core.Common.Droid.PathUtility(), args); // file work on given paths: Mobile.Core.Common.Droid's Android implementation
        else if (type == typeof(TimeoutHandler))
            result = new TimeoutHandler { InnerHandler = new HttpClientHandler() };
        else if (method.Name.StartsWith("Save") || method.Name.StartsWith("Store"))
            Values[key] = args[1];
        else if (method.Name.StartsWith("Remove") && key != null)
            Values.Remove(key);
        else if (inner.IsClass && inner != typeof(string) && Answers.TryPeek(out var given) && given.GetType() == inner)
            result = Answers.Dequeue();
        else if (key != null && (method.Name.StartsWith("Get") || method.Name.StartsWith("Retrieve")))
            result = Values.TryGetValue(key, out var value) ? value : args.Length > 1 ? args[1] : null;
        else if (inner.IsGenericType && inner.GetGenericTypeDefinition() == typeof(OptionalResult<>)
                 && Answers.TryPeek(out var answer) && inner.GenericTypeArguments[0].IsInstanceOfType(answer))
            result = inner.GetMethod("Create").Invoke(null, [Answers.Dequeue()]);
        else if (inner.IsEnum && Answers.TryPeek(out var choice) && inner.IsInstanceOfType(choice))
            result = Answers.Dequeue();

        if (type == typeof(Task))
            return Task.CompletedTask;
        if (inner != type)
            return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(inner).Invoke(null, [result ?? Default(inner)]);
        return result ?? Default(type);
    }

    private static object Default(Type type) => type == typeof(bool) ? true : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
}
