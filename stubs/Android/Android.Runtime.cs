// Stand-in for Android: Android.Runtime, only the members the app calls.
namespace Android.Runtime;

public interface IJavaObject : IDisposable { }
public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1 }
public static class AndroidEnvironment
{
    public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
    /// <summary>Reports an exception that reached the main loop; true when a handler marked it handled.</summary>
    public static bool Raise(Exception exception)
    {
        var args = new RaiseThrowableEventArgs(exception);
        UnhandledExceptionRaiser?.Invoke(null, args);
        return args.Handled;
    }
}
public static class Extensions
{
    /// <summary>
    /// A plain cast here, which throws InvalidCastException when the object does not implement
    /// TResult; Xamarin's JavaCast checks the Java type and can wrap the object instead.
    /// </summary>
    public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
}
public class RaiseThrowableEventArgs : EventArgs
{
    public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
    public Exception Exception { get; }
    public bool Handled { get; set; }
}
[AttributeUsage(AttributeTargets.All)]
public class GeneratedEnumAttribute : Attribute { }
[AttributeUsage(AttributeTargets.All)]
public class PreserveAttribute : Attribute
{
    public bool AllMembers { get; set; }
}
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
public class RegisterAttribute : Attribute
{
    public RegisterAttribute(string name) { Name = name; }
    public RegisterAttribute(string name, string signature, string connector) { Name = name; }
    public string Name { get; }
    public bool DoNotGenerateAcw { get; set; }
}
