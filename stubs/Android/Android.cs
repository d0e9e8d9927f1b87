// Stand-in for Android: the framework's own Android.Manifest and Android.Resource constants the app uses.
namespace Android;

/// <summary>
/// Callbacks tied to an owner stay in the order AddCallback gave them here. AndroidX instead
/// re-adds such a callback each time its owner starts, so there a restarted owner's callback moves
/// above callbacks that were added later.
/// </summary>
public static class Manifest
{
    public static class Permission
    {
        public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
        public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
    }
}
public static class Resource
{
    public static class Animation { public const int FadeOut = 17432577; }
    public static class Attribute { public const int ActionBarSize = 16843499; }
    public static class Color { public const int White = 17170443; public const int Black = 17170444; public const int Transparent = 17170445; }
    public static class Drawable { public const int IcDialogAlert = 17301543; }
    public static class Id { public const int Content = 16908290; public const int Home = 16908332; public const int Text1 = 16908308; }
    public static class Layout { public const int SimpleListItem1 = 17367043; public const int SimpleSpinnerItem = 17367048; public const int SimpleSpinnerDropDownItem = 17367049; }
}
