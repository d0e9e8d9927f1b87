// Stand-in for Android: Java.Lang, only the members the app calls.
namespace Java.Lang;

using IJavaObject = global::Android.Runtime.IJavaObject;
using JniHandleOwnership = global::Android.Runtime.JniHandleOwnership;

public class Object : IJavaObject, IDisposable
{
    public Object() { }
    public Object(IntPtr handle, JniHandleOwnership transfer) { }
    /// <summary>
    /// Handle is always zero here and the constructor above ignores its handle, whereas a
    /// Xamarin.Android Java object holds its JNI reference in Handle.
    /// </summary>
    public IntPtr Handle => IntPtr.Zero;
    public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
    protected virtual void Dispose(bool disposing) { }
    public static implicit operator Object(string value) => value == null ? null : new String(value);
    public static implicit operator Object(int value) => new Integer(value);
    public static explicit operator string(Object value) => value?.ToString();
    public static explicit operator int(Object value) => ((Integer)value).IntValue();
    public static explicit operator long(Object value) => value is Long l ? l.LongValue() : ((Integer)value).IntValue();
}
public class Throwable : System.Exception, IJavaObject
{
    public void Dispose() { }
    public Throwable() { }
    public Throwable(string message) : base(message) { }
    public Throwable(string message, System.Exception cause) : base(message, cause) { }
    public override string ToString() => GetType().FullName + (Message == null ? "" : ": " + Message);
}
public class Exception : Throwable
{
    public Exception() { }
    public Exception(string message) : base(message) { }
}
public class RuntimeException : Exception
{
    public RuntimeException() { }
    public RuntimeException(string message) : base(message) { }
}
public class IndexOutOfBoundsException : RuntimeException
{
    public IndexOutOfBoundsException(string message) : base(message) { }
}
public class IllegalArgumentException : RuntimeException
{
    public IllegalArgumentException(string message) : base(message) { }
}
public class IllegalStateException : RuntimeException
{
    public IllegalStateException(string message) : base(message) { }
}
public interface ICharSequence : IJavaObject, IEnumerable<char>
{
    char CharAt(int index);
    int Length();
    ICharSequence SubSequenceFormatted(int start, int end);
    string ToString();
}
public static class ICharSequenceExtensions
{
    public static string SubSequence(this ICharSequence text, int start, int end) => text.ToString().Substring(start, end - start);
}
/// <summary>A Java string: a .NET string that is a char sequence.</summary>
public sealed class String : Object, ICharSequence
{
    readonly string value;
    public String(string value) { this.value = value ?? ""; }
    public char CharAt(int index) => value[index];
    public int Length() => value.Length;
    public ICharSequence SubSequenceFormatted(int start, int end) => new String(value.Substring(start, end - start));
    public override string ToString() => value;
    public override bool Equals(object obj) => obj is String s && s.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
public class Number : Object
{
    public static explicit operator long(Number value) => (long)(Object)value;
}
public sealed class Long : Number
{
    readonly long value;
    public Long(long value) { this.value = value; }
    public long LongValue() => value;
    public override bool Equals(object obj) => obj is Long l && l.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public override string ToString() => value.ToString();
}
public sealed class Integer : Number
{
    readonly int value;
    public Integer(int value) { this.value = value; }
    public static Integer ValueOf(int value) => new Integer(value);
    public int IntValue() => value;
    public override bool Equals(object obj) => obj is Integer i && i.value == value;
    public override int GetHashCode() => value;
    public override string ToString() => value.ToString();
    public static explicit operator int(Integer value) => value.value;
}
public class JavaSystem : Object
{
    public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
}
public interface IRunnable : IJavaObject
{
    void Run();
}
public class Runnable : Object, IRunnable
{
    readonly Action action;
    public Runnable(Action action) { this.action = action; }
    public virtual void Run() => action?.Invoke();
}
public class Thread : Object
{
    internal System.Threading.Thread Native;
    public override bool Equals(object obj) => obj is Thread t && t.Native == Native;
    public override int GetHashCode() => Native?.ManagedThreadId ?? 0;
}
/// <summary>A started process; the stand-in runs nothing, so the process has ended with no output.</summary>
public abstract class Process : Object
{
    public virtual void Destroy() { }
    public virtual Stream InputStream => Stream.Null;
}
public class Runtime : Object
{
    static readonly Runtime Current = new Runtime();
    /// <summary>
    /// Exec starts nothing and always throws IOException, whereas Android's Runtime.exec starts the
    /// program and returns its process, throwing only when it cannot start it.
    /// </summary>
    public virtual Process Exec(string[] command) => throw new global::Java.IO.IOException("Cannot run program \"" + command?.FirstOrDefault() + "\"");
    public static Runtime GetRuntime() => Current;
    /// <summary>
    /// This is the memory the .NET GC sees as available to the process, not the Java heap limit
    /// that Android's maxMemory reports for the app.
    /// </summary>
    public virtual long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
}
public class AbstractStringBuilder : Object, ICharSequence
{
    protected readonly System.Text.StringBuilder text = new();
    public char CharAt(int index) => text[index];
    public int Length() => text.Length;
    public ICharSequence SubSequenceFormatted(int start, int end) => new String(text.ToString(start, end - start));
    public override string ToString() => text.ToString();
    public IEnumerator<char> GetEnumerator() => text.ToString().GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
public class StringBuilder : AbstractStringBuilder
{
    public StringBuilder(string value) { text.Append(value); }
    public virtual StringBuilder Delete(int start, int end) { text.Remove(start, System.Math.Min(end, text.Length) - start); return this; }
    public virtual StringBuilder Replace(int start, int end, string value) { Delete(start, end); text.Insert(start, value); return this; }
}
