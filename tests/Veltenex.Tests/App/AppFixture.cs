using System.Reflection;
using Mobile.Core.DL;
using Mobile.Core.SAL;
using Mobile.Core.Utilities;
using TinyIoC;
using Veltenex.Mobile.Core;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Managers.Database;
using Xunit;

// DatabaseProxy and RestDatabaseProxy keep one static connection each, so tests that open databases must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veltenex.Tests.App;

/// <summary>
/// The app as Bootstrap joins it, with its databases and documents in a temporary folder, a stored
/// session whose server address refuses connections, and test doubles for what only Android registers.
/// </summary>
public sealed class AppFixture : IDisposable
{
    public string Root { get; } = Directory.CreateTempSubdirectory("veltenex-app").FullName;

    public IPathUtility Paths { get; }

    public AppFixture()
    {
        Bootstrap.RegisterInjections();
        var container = TinyIoCContainer.Current;
        Paths = Fake.Of<IPathUtility>(Root);
        container.Register(Paths);
        foreach (var type in AndroidOnly)
            typeof(Fake).GetMethod(nameof(Fake.Register)).MakeGenericMethod(type).Invoke(null, []);

        container.Resolve<ISecureStore>().Store(Constants.SessionKey,
            new SessionInfo { SessionId = "jwt", Username = "EMP1", CompanyId = "C1", RedirectUrl = "http://localhost:1/" });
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
        typeof(IVideoCompressor), typeof(IAnalytics), typeof(IRayGun), typeof(ISupportInformation), typeof(IDialog),
        typeof(ICoreMediaPicker), typeof(IRunWithConnectivity)
    ];

    public void Dispose() => TinyIoCContainer.Current.Resolve<PersistentClient>().Stop();
}

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture>
{
}

/// <summary>
/// Test double: calls return defaults, Save/Store calls keep their value for the Get/Retrieve calls with the
/// same key, paths lie under Root, and HTTP handlers are real.
/// </summary>
public class Fake : DispatchProxy
{
    private readonly Dictionary<string, object> Values = new();
    private string Root;

    public static T Of<T>(string root = null) where T : class
    {
        var fake = Create<T, Fake>();
        ((Fake)(object)fake).Root = root;
        return fake;
    }

    public static void Register<T>() where T : class => TinyIoCContainer.Current.Register(Of<T>());

    protected override object Invoke(MethodInfo method, object[] args)
    {
        object result = null;
        var key = args.Length > 0 ? args[0]?.ToString() : null;
        if (method.Name is "GetPath" or "GetAbsolutePath")
            result = Directory.CreateDirectory(Path.Combine(Root, key)).FullName + (args.Length > 1 ? "/" + args[1] : "");
        else if (method.ReturnType == typeof(TimeoutHandler))
            result = new TimeoutHandler { InnerHandler = new HttpClientHandler() };
        else if (method.Name.StartsWith("Save") || method.Name.StartsWith("Store"))
            Values[key] = args[1];
        else if (key != null && (method.Name.StartsWith("Get") || method.Name.StartsWith("Retrieve")))
            result = Values.TryGetValue(key, out var value) ? value : args.Length > 1 ? args[1] : null;

        var type = method.ReturnType;
        if (type == typeof(Task))
            return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GenericTypeArguments[0])
                .Invoke(null, [result ?? Default(type.GenericTypeArguments[0])]);
        return result ?? Default(type);
    }

    private static object Default(Type type) => type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
}
