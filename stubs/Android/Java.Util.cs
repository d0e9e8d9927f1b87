// Stand-in for Android: Java.Util, Java.Util.Concurrent and Java.Util.Zip, only the members the app calls.
namespace Java.Util
{
    using Object = global::Java.Lang.Object;

    public abstract class AbstractCollection : Object
    {
        protected readonly List<Object> Items = new();
        public virtual bool IsEmpty => Items.Count == 0;
        public virtual Object[] ToArray() => Items.ToArray();
    }
    public class ArrayList : AbstractCollection
    {
        public ArrayList() { }
        public ArrayList(IEnumerable<Object> items) { Items.AddRange(items); }
    }
    public abstract class AbstractSet : AbstractCollection { }
    public class EnumSet : AbstractSet
    {
        public static EnumSet Of(Object item) { var set = new EnumSet(); set.Items.Add(item); return set; }
        public bool Contains(Object item) => Items.Contains(item);
    }
    public class Locale : Object
    {
        public Locale(string language, string country = "") { Language = language; Country = country; }
        public string Language { get; }
        public string Country { get; }
        /// <summary>
        /// Only the language is taken, so Country is always "", whereas Java's default locale also
        /// carries the country.
        /// </summary>
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
        public override string ToString() => Country == "" ? Language : Language + "_" + Country;
    }
}
namespace Java.Util.Concurrent
{
    using Object = global::Java.Lang.Object;

    public interface IExecutor : global::Android.Runtime.IJavaObject
    {
        void Execute(global::Java.Lang.IRunnable command);
    }
    public interface IExecutorService : IExecutor
    {
        void Shutdown();
    }
    public interface IFuture : global::Android.Runtime.IJavaObject
    {
        bool Cancel(bool mayInterruptIfRunning);
        Object Get();
    }
    public class Executors : Object
    {
        public static IExecutorService NewSingleThreadExecutor() => new SingleThreadExecutor();
        sealed class SingleThreadExecutor : Object, IExecutorService
        {
            Task last = Task.CompletedTask;
            bool shut;
            /// <summary>
            /// After Shutdown a command is dropped silently here, whereas Java's executor throws
            /// RejectedExecutionException.
            /// </summary>
            public void Execute(global::Java.Lang.IRunnable command) { lock (this) if (!shut) last = last.ContinueWith(_ => command.Run()); }
            public void Shutdown() => shut = true;
        }
    }
}
namespace Java.Util.Zip
{
    using System.IO.Compression;
    using Object = global::Java.Lang.Object;

    public class ZipEntry : Object
    {
        public ZipEntry(string name) { Name = name; }
        public string Name { get; }
    }
    public class DeflaterOutputStream : global::Java.IO.OutputStream { }
    /// <summary>Writes a zip archive through System.IO.Compression.</summary>
    public class ZipOutputStream : DeflaterOutputStream
    {
        readonly ZipArchive archive;
        /// <summary>
        /// The archive leaves the given stream open, so Close does not close it, whereas Java's
        /// ZipOutputStream.close also closes the stream beneath.
        /// </summary>
        public ZipOutputStream(Stream stream) { archive = new ZipArchive(stream, ZipArchiveMode.Create, true); }
        public virtual void PutNextEntry(ZipEntry entry) { CloseEntry(); Target = archive.CreateEntry(entry.Name).Open(); }
        public virtual void CloseEntry() { Target?.Dispose(); Target = null; }
        public override void Close() { CloseEntry(); archive.Dispose(); }
    }
}
