// Stand-in for Android: Android.Net, only the members the app calls. The stand-in device is on a
// Wi-Fi network; URIs are parsed as text.
namespace Android.Net;

using File = global::Java.IO.File;
using Object = global::Java.Lang.Object;

public class ConnectivityManager : Object
{
    /// <summary>
    /// Never null here; Android gives null when no default network is up.
    /// </summary>
    public virtual Network ActiveNetwork { get; } = new Network();
    public virtual NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    public virtual NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities();
}
public class Network : Object { }
public class NetworkCapabilities : Object
{
    /// <summary>
    /// Only Wi-Fi is true here, for any network; Android answers from the network's real
    /// transports.
    /// </summary>
    public virtual bool HasTransport(TransportType transportType) => transportType == TransportType.Wifi;
}
public class NetworkInfo : Object
{
    public virtual bool IsConnected => true;
}
public enum TransportType { Cellular = 0, Wifi = 1, Ethernet = 3 }
public abstract class Uri : Object
{
    public abstract string Scheme { get; }
    public abstract string Authority { get; }
    public abstract string Path { get; }
    public static Uri Parse(string uriString) => new StringUri(uriString);
    public static Uri FromFile(File file) => new StringUri("file://" + file.AbsolutePath);

    sealed class StringUri : Uri
    {
        readonly string text;
        public StringUri(string text) { this.text = text; }
        public override string Scheme => text.IndexOf(':') is var i && i > 0 && !text[..i].Contains('/') ? text[..i] : null;
        string Rest => Scheme == null ? text : text[(Scheme.Length + 1)..];
        public override string Authority => Rest.StartsWith("//") ? Rest[2..].Split('/', '?', '#')[0] : null;
        public override string Path
        {
            get
            {
                var rest = Rest.Split('?', '#')[0];
                if (!rest.StartsWith("//")) return Scheme == null || Scheme == "file" ? rest : null;
                var slash = rest.IndexOf('/', 2);
                return slash < 0 ? "" : global::System.Uri.UnescapeDataString(rest[slash..]);
            }
        }
        public override string ToString() => text;
        public override bool Equals(object obj) => obj is StringUri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
    }
}
