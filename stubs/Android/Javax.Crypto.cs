// Stand-in for Android: Javax.Crypto and Javax.Crypto.Spec, only the members the app calls.
namespace Javax.Crypto
{
    public interface ISecretKey : global::Java.Security.IKey { }
}
namespace Javax.Crypto.Spec
{
    public class SecretKeySpec : global::Java.Lang.Object, ISecretKey
    {
        readonly byte[] key;
        public SecretKeySpec(byte[] key, string algorithm) { this.key = key; }
        public byte[] GetEncoded() => key;
    }
}
