// Stand-in for Android: Java.Nio, only the members the app calls.
namespace Java.Nio;

using Object = global::Java.Lang.Object;

public abstract class Buffer : Object
{
    int position;
    public virtual int Position() => position;
    public virtual Buffer Position(int newPosition) { position = newPosition; return this; }
}
public class ByteBuffer : Buffer
{
    readonly byte[] data;
    public ByteBuffer(byte[] data) { this.data = data; }
    public virtual ByteBuffer Get(byte[] destination, int offset, int length)
    {
        // Reading past the end of data throws ArgumentException here, not Java's
        // BufferUnderflowException.
        Array.Copy(data, Position(), destination, offset, length);
        Position(Position() + length);
        return this;
    }
}
