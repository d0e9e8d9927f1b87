// Stand-in for Android: Android.Views.InputMethods, only the members the app calls. There is no
// soft keyboard; calls are accepted.
namespace Android.Views.InputMethods;

using IBinder = global::Android.OS.IBinder;
using Object = global::Java.Lang.Object;
using View = global::Android.Views.View;

public class InputMethodManager : Object
{
    public virtual bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    public virtual bool ShowSoftInput(View view, ShowFlags flags) => true;
    public virtual void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
}
public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }
public enum ShowFlags { Implicit = 1, Forced = 2 }
[Flags]
public enum ImeAction { ImeNull = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }
[Flags]
public enum ImeFlags { NoExtractUi = 268435456 }
