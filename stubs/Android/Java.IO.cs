// Stand-in for Android: Java.IO, only the members the app calls. Files are the local file system's.
namespace Java.IO;

using Object = global::Java.Lang.Object;

public class File : Object
{
    public File(string path) { Path = path; }
    public string Path { get; }
    /// <summary>
    /// GetFullPath also resolves "." and ".." segments, which Java's getAbsolutePath leaves in
    /// place.
    /// </summary>
    public virtual string AbsolutePath => System.IO.Path.GetFullPath(Path);
    public virtual bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
    public override string ToString() => Path;
}
public class IOException : global::Java.Lang.Exception
{
    public IOException(string message) : base(message) { }
}
public class FileNotFoundException : IOException
{
    public FileNotFoundException(string message) : base(message) { }
}
public class EOFException : IOException
{
    public EOFException(string message) : base(message) { }
}
public abstract class InputStream : Object
{
    protected Stream Source;
    public virtual void Close() => Source?.Dispose();
    /// <summary>Fills the buffer; -1 at the end, as Java does.</summary>
    public virtual int Read(byte[] buffer) { var n = Source.Read(buffer, 0, buffer.Length); return n == 0 ? -1 : n; }
}
public class FileInputStream : InputStream
{
    public FileInputStream(string path)
    {
        if (!System.IO.File.Exists(path)) throw new FileNotFoundException(path);
        Source = System.IO.File.OpenRead(path);
    }
}
public abstract class OutputStream : Object
{
    protected Stream Target;
    public virtual void Close() => Target?.Dispose();
    public virtual void Write(byte[] buffer, int offset, int count) => Target.Write(buffer, offset, count);
}
