// Stand-in for Android: Java.Security, only the members the app calls. The key store keeps its
// secret-key entries in the stream it is stored to, protected by nothing but the file's place.
namespace Java.Security;

using ISecretKey = global::Javax.Crypto.ISecretKey;
using Object = global::Java.Lang.Object;
using SecretKeySpec = global::Javax.Crypto.Spec.SecretKeySpec;

public interface IKey : global::Android.Runtime.IJavaObject
{
    byte[] GetEncoded();
}
public class KeyStore : Object
{
    readonly Dictionary<string, IEntry> entries = new();
    public static string DefaultType => "BKS";
    /// <summary>
    /// Any type, known or not, gives the same in-memory store here, whereas Java throws
    /// KeyStoreException for a type it lacks.
    /// </summary>
    public static KeyStore GetInstance(string type) => new KeyStore();
    public virtual bool ContainsAlias(string alias) => entries.ContainsKey(alias);
    public virtual void DeleteEntry(string alias) => entries.Remove(alias);
    public virtual IEntry GetEntry(string alias, IProtectionParameter protection) => entries.TryGetValue(alias, out var e) ? e : null;
    public virtual void SetEntry(string alias, IEntry entry, IProtectionParameter protection) => entries[alias] = entry;
    public virtual void Load(Stream stream, char[] password)
    {
        entries.Clear();
        if (stream == null) return;
        using var reader = new StreamReader(stream);
        for (string line; (line = reader.ReadLine()) != null;)
        {
            var parts = line.Split('\t');
            if (parts.Length == 2) entries[parts[0]] = new SecretKeyEntry(new SecretKeySpec(Convert.FromBase64String(parts[1]), "RAW"));
        }
    }
    /// <summary>
    /// The password is ignored here and in Load, and keys are written as plain base64, whereas a
    /// real store uses the password to protect its contents and checks it on load.
    /// </summary>
    public virtual void Store(Stream stream, char[] password)
    {
        using var writer = new StreamWriter(stream);
        foreach (var e in entries)
            if (e.Value is SecretKeyEntry s) writer.WriteLine(e.Key + "\t" + Convert.ToBase64String(s.SecretKey.GetEncoded()));
    }
    public interface IEntry { }
    public interface IProtectionParameter { }
    public class PasswordProtection : Object, IProtectionParameter
    {
        public PasswordProtection(char[] password) { }
    }
    public class SecretKeyEntry : Object, IEntry
    {
        public SecretKeyEntry(ISecretKey secretKey) { SecretKey = secretKey; }
        public virtual ISecretKey SecretKey { get; }
    }
}
