// Stand-in for Android: Android.Util, only the members the app calls. The stand-in screen is
// 1080 x 1920 pixels at density 1, so dp, sp and px are the same.
namespace Android.Util;

using System.Xml.Linq;
using Object = global::Java.Lang.Object;

public class DisplayMetrics : Object
{
    public virtual float Density { get; set; } = 1;
    public virtual float ScaledDensity { get; set; } = 1;
    public virtual DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Medium;
    public virtual int WidthPixels { get; set; } = 1080;
    public virtual int HeightPixels { get; set; } = 1920;
}
public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480 }
public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }
public interface IAttributeSet : global::Android.Runtime.IJavaObject
{
    int AttributeCount { get; }
    string GetAttributeValue(string namespaceUri, string name);
    int GetAttributeIntValue(string namespaceUri, string name, int defaultValue);
}
/// <summary>The attributes of a layout element; a null namespace matches any.</summary>
public sealed class XmlAttributeSet : Object, IAttributeSet
{
    readonly XElement element;
    public XmlAttributeSet(XElement element) { this.element = element; }
    public int AttributeCount => element.Attributes().Count();
    public string GetAttributeValue(string namespaceUri, string name) =>
        element.Attributes().FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
    public int GetAttributeIntValue(string namespaceUri, string name, int defaultValue) =>
        int.TryParse(GetAttributeValue(namespaceUri, name), out var v) ? v : defaultValue;
}
public class Log : Object
{
    public static int Debug(string tag, string msg) { System.Diagnostics.Debug.WriteLine(tag + ": " + msg); return 0; }
    public static int Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));
    /// <summary>
    /// Info, Warn and Error all write as Debug does, with no level; Android keeps the level in the
    /// log.
    /// </summary>
    public static int Info(string tag, string msg) => Debug(tag, msg);
    public static int Warn(string tag, string msg) => Debug(tag, msg);
    public static int Error(string tag, string msg) => Debug(tag, msg);
}
/// <summary>Least-recently-used cache bounded by the sum of SizeOf.</summary>
public class LruCache : Object
{
    readonly LinkedList<(Object Key, Object Value)> entries = new();
    readonly int maxSize;
    int size;
    public LruCache(int maxSize) { this.maxSize = maxSize; }
    protected virtual int SizeOf(Object key, Object value) => 1;
    protected virtual void EntryRemoved(bool evicted, Object key, Object oldValue, Object newValue) { }
    LinkedListNode<(Object Key, Object Value)> Find(Object key) { for (var n = entries.First; n != null; n = n.Next) if (Equals(n.Value.Key, key)) return n; return null; }
    public Object Get(Object key)
    {
        lock (entries)
        {
            var n = Find(key);
            if (n == null) return null;
            entries.Remove(n);
            entries.AddFirst(n);
            return n.Value.Value;
        }
    }
    /// <summary>
    /// Null keys or values are accepted here; Android's LruCache throws NullPointerException for
    /// them.
    /// </summary>
    public Object Put(Object key, Object value)
    {
        Object old;
        lock (entries)
        {
            var n = Find(key);
            old = n?.Value.Value;
            if (n != null) { entries.Remove(n); size -= SizeOf(key, old); }
            entries.AddFirst((key, value));
            size += SizeOf(key, value);
        }
        if (old != null) EntryRemoved(false, key, old, value);
        TrimToSize(maxSize);
        return old;
    }
    public Object Remove(Object key)
    {
        Object old;
        lock (entries)
        {
            var n = Find(key);
            if (n == null) return null;
            entries.Remove(n);
            old = n.Value.Value;
            size -= SizeOf(key, old);
        }
        EntryRemoved(false, key, old, null);
        return old;
    }
    public void TrimToSize(int max)
    {
        while (true)
        {
            (Object Key, Object Value) last;
            lock (entries)
            {
                if (size <= max || entries.Last == null) return;
                last = entries.Last.Value;
                entries.RemoveLast();
                size -= SizeOf(last.Key, last.Value);
            }
            EntryRemoved(true, last.Key, last.Value, null);
        }
    }
    public int Size() => size;
}
public class Range : Object
{
    public Range(Object lower, Object upper) { Lower = lower; Upper = upper; }
    public Object Lower { get; }
    public Object Upper { get; }
}
public class Size : Object
{
    public Size(int width, int height) { Width = width; Height = height; }
    public int Width { get; }
    public int Height { get; }
}
public class TypedValue : Object
{
    public virtual int Data { get; set; }
    public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
        unit == ComplexUnitType.Dip ? value * metrics.Density : unit == ComplexUnitType.Sp ? value * metrics.ScaledDensity : value;
    /// <summary>
    /// Gives the data unchanged; Android decodes the unit and value packed in the complex number.
    /// </summary>
    public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics) => data;
}
