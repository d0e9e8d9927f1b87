// Stand-in for Android: Java.Interop, only the members the app calls.
namespace Java.Interop;

using IJavaObject = global::Android.Runtime.IJavaObject;

public static class JavaObjectExtensions
{
    public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
}
