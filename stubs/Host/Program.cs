// Stands in for Android starting the app: reads Veltenex.Mobile.Droid's AndroidManifest.xml, creates the application class and the launcher
// activity, runs the main-thread queue, prints the screen as text and feeds it taps, typing and the back key from input lines.
// Usage: Veltenex.Host <data folder>; then lines `tap <id>`, `hold <id>` (long press), `type <id> <text>`, `back`, `wait <seconds>`
// (timers such as a minimum loading time run meanwhile), `pick <file>` (the file the next camera, gallery or file pick hands over),
// `draw <id> x1,y1 x2,y2 …` (one stroke of touches on the view), `push key=value …` (a data push), `location <lat> <long>` (a position
// fix), `screen`, `quit` (a view whose name is already on the screen is <id>#2, #3, …).
using System.Diagnostics.Metrics;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using MainQueue = Android.OS.MainQueue;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;
using Google.Android.Material.TextField;
using Microsoft.Maui.ApplicationModel;

namespace Veltenex.Host;

public static class Program
{
    const int SettleMillis = 20000;
    static int activeRequests;
    static MeterListener requests;
    static int busyBefore;

    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Veltenex.Host <data folder>");
            return 2;
        }
        // The app's own console lines are its log (logcat): they go to standard error, the screen to standard output.
        var screen = Console.Out;
        Console.SetOut(Console.Error);
        return Run(args[0], Console.In, screen);
    }

    /// <summary>Starts the app with its data in dataFolder and runs the input lines until `quit`, the end of input or a crash.</summary>
    public static int Run(string dataFolder, TextReader input, TextWriter output)
    {
        WatchHttpRequests();
        busyBefore = BusyThreads();
        // A fresh start shows nothing yet (an earlier run in this process may have left dialogs open).
        Shown.Clear();
        Context.DataDirectory = Path.GetFullPath(dataFolder);
        // On Android the MyDocuments folder is the app's files directory.
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Application.Context.FilesDir.AbsolutePath);
        MainQueue.Install();
        Microsoft.Maui.ApplicationModel.MainThread.Context = MainQueue.Context;
        try
        {
            var manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            XNamespace android = "http://schemas.android.com/apk/res/android";
            Context.DefaultPackageName = (string)manifest.Attribute("package");
            var application = manifest.Element("application");
            var app = (Application)Activator.CreateInstance(TypeOf((string)application.Attribute(android + "name")), IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            app.OnCreate();
            // Play services: the messaging service the manifest declares gets a device token on the data folder's first run, and
            // the data pushes typed as `push key=value …`.
            messaging = application.Elements("service").FirstOrDefault(s => s.Descendants("action").Any(a => (string)a.Attribute(android + "name") == "com.google.firebase.MESSAGING_EVENT")) is { } service
                ? (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(TypeOf((string)service.Attribute(android + "name"))) : null;
            messaging?.OnCreate();
            var tokenFile = Path.Combine(Context.DataDirectory, "firebase-token");
            if (messaging != null && !File.Exists(tokenFile))
            {
                File.WriteAllText(tokenFile, "fcm-" + Guid.NewGuid().ToString("N"));
                messaging.OnNewToken(File.ReadAllText(tokenFile));
            }
            var launcher = application.Elements("activity").First(a => a.Descendants("category").Any(c => (string)c.Attribute(android + "name") == Intent.CategoryLauncher));
            var intent = new Intent(app, TypeOf((string)launcher.Attribute(android + "name"))) { Action = Intent.ActionMain };
            ActivityThread.Start(intent, null, -1);
            Settle();
            Print(output);
            for (string line; (line = input.ReadLine()) != null;)
            {
                var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                if (parts[0] == "quit") break;
                output.WriteLine("> " + line.Trim());
                var done = parts switch
                {
                    ["tap", var id] => Tap(id),
                    ["hold", var id] => Hold(id),
                    ["pick", .. var path] when path.Length > 0 => Pick(output, string.Join(' ', path)),
                    ["wait", var seconds] when double.TryParse(seconds, System.Globalization.CultureInfo.InvariantCulture, out var s) => Wait(s),
                    ["draw", var id, var points] => Draw(output, id, points),
                    ["type", var id, var text] => TypeInto(id, text),
                    ["type", var id] => TypeInto(id, ""),
                    ["back"] => Back(),
                    ["push", ..] when messaging != null => Push(line.Trim()[4..]),
                    ["location", var lat, var lon] => Locate(lat, lon),
                    ["screen"] => true,
                    _ => Say(output, "commands: tap <id>, hold <id>, type <id> <text>, draw <id> x1,y1 x2,y2 …, back, wait <seconds>, pick <file>, push key=value …, location <lat> <long>, screen, quit"),
                };
                if (!done) output.WriteLine("no such view on the screen: " + parts.ElementAtOrDefault(1));
                Settle();
                Print(output);
                if (ActivityThread.Current == null) break;
            }
            return 0;
        }
        catch (Exception e)
        {
            // An exception that reaches the main loop ends the app, as on Android.
            output.WriteLine("FATAL EXCEPTION: main\n" + e);
            return 1;
        }
    }

    static bool Say(TextWriter output, string text) { output.WriteLine(text); return true; }

    /// <summary>The manifest's class names are the app's C# type names; the assembly is the longest namespace prefix that loads.</summary>
    static Type TypeOf(string name)
    {
        for (var asm = name; asm.Contains('.');)
        {
            asm = asm[..asm.LastIndexOf('.')];
            try { if (System.Reflection.Assembly.Load(asm).GetType(name) is { } type) return type; }
            catch (FileNotFoundException) { }
        }
        throw new TypeLoadException("Class not found: " + name);
    }

    /// <summary>Counts HTTP requests in flight (System.Net.Http's own meter), so that Settle waits for their answers.</summary>
    static void WatchHttpRequests()
    {
        if (requests != null) return;
        requests = new MeterListener
        {
            InstrumentPublished = (instrument, listener) =>
            {
                if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests") listener.EnableMeasurementEvents(instrument);
            },
        };
        requests.SetMeasurementEventCallback<long>((_, change, _, _) => Interlocked.Add(ref activeRequests, (int)change));
        requests.Start();
    }

    /// <summary>Runs the main queue until, for half a second (short timers such as a tap's delay), it stays empty with no HTTP request in flight and no background work, or the time is up.</summary>
    static void Settle()
    {
        var end = Environment.TickCount64 + SettleMillis;
        for (var quiet = 0; quiet < 10 && Environment.TickCount64 < end; Thread.Sleep(50))
        {
            var ran = MainQueue.RunPending();
            var idle = MainQueue.RunUntilIdle((int)Math.Max(0, end - Environment.TickCount64)) && ran == 0
                && Volatile.Read(ref activeRequests) == 0 && ThreadPool.PendingWorkItemCount == 0 && BusyThreads() <= busyBefore;
            quiet = idle ? quiet + 1 : 0;
        }
    }

    /// <summary>Thread-pool threads running work now (those busy before the app started, a test runner's, are busyBefore).</summary>
    static int BusyThreads()
    {
        ThreadPool.GetMaxThreads(out var max, out _);
        ThreadPool.GetAvailableThreads(out var available, out _);
        return max - available;
    }

    static IEnumerable<Dialog> Dialogs() { lock (Shown.Dialogs) return Shown.Dialogs.Where(d => d.IsShowing).Reverse().ToList(); }

    static ListPopupWindow Popup() { lock (Shown.Popups) return Shown.Popups.LastOrDefault(); }

    /// <summary>A visible view, or a menu item or tab (Item: its text and state; Tap: what a tap on it does).</summary>
    record Entry(string Name, View View, string Item = null, Action Tap = null);

    /// <summary>The visible views, named by id; rows of a list as list[n]/id; menu items as owner/item; tabs as owner[n].</summary>
    static List<Entry> Screen()
    {
        var found = new List<Entry>();
        // An open popup list shows its rows as popup[n] above everything.
        if (Popup() is { } popup)
            for (var i = 0; i < popup.Adapter.Count; i++)
            {
                var position = i;
                var row = popup.Adapter.GetView(i, null, null);
                found.Add(new($"popup[{i}]", row, $"\"{Texts(row)}\"", () => popup.PerformItemClick(position)));
            }
        foreach (var dialog in Dialogs()) Walk(dialog.Window.DecorView, "", found);
        if (ActivityThread.Current is { } activity)
        {
            fragmentViews = activity is FragmentActivity host ? FragmentViews(host.SupportFragmentManager, new HashSet<View>()) : new HashSet<View>();
            Walk(activity.Window.DecorView, "", found);
        }
        // A name seen again (the rows of a sheet built from one layout) is told apart as name#2, name#3, …
        var seen = new Dictionary<string, int>();
        return found.Select(e => e.Name == null ? e : (seen[e.Name] = seen.GetValueOrDefault(e.Name) + 1) is var n and > 1 ? e with { Name = $"{e.Name}#{n}" } : e).ToList();
    }

    static HashSet<View> fragmentViews;

    static HashSet<View> FragmentViews(FragmentManager manager, HashSet<View> views)
    {
        foreach (var fragment in manager.Fragments)
        {
            if (fragment.View != null) views.Add(fragment.View);
            FragmentViews(fragment.ChildFragmentManager, views);
        }
        return views;
    }

    static bool HoldsFragment(View view) => fragmentViews.Contains(view) || view is ViewGroup g && g.Children.Any(HoldsFragment);

    static void Walk(View view, string scope, List<Entry> found, string row = null)
    {
        if (view.Visibility != ViewStates.Visible) return;
        var name = IdName(view.Id);
        // Made in code without an id: a text field (a dialog's input) is "edit", a picture "image", a view that takes touches (a pad) its class name.
        // An element of a web page is named by its element id.
        var label = row ?? (name == null ? (view.Parent is Android.Webkit.WebView && view.Tag is Java.Lang.String element ? scope + element : view is EditText ? scope + "edit" : Picture(view) != null ? scope + "image" : TakesTouches(view) ? scope + view.GetType().Name : null) : scope + name);
        // Plain layouts are not listed; rows, lists, fields, texts, images, clickable views and views that take touches are.
        if (row != null || Text(view) != null || label != null && (view is not ViewGroup || view.Clickable || view is AdapterView or RecyclerView or TextInputLayout || TakesTouches(view))) found.Add(new(label, view));
        if (view is Toolbar or NavigationBarView or NavigationView)
        {
            var menu = view switch { Toolbar t => t.Menu, NavigationBarView b => b.Menu, _ => ((NavigationView)view).Menu };
            for (var i = 0; i < menu.Size(); i++)
                if (menu.GetItem(i) is { IsVisible: true } item)
                    found.Add(new($"{label}/{IdName(item.ItemId)}", view, $"\"{item.TitleFormatted}\"" + (item.IsEnabled ? "" : " (disabled)") + ((view as NavigationBarView)?.SelectedItemId == item.ItemId ? " [x]" : ""),
                        () => menu.PerformIdentifierAction(item.ItemId, 0)));
        }
        // A drawer's header (app:headerLayout) has no id of its own: it is owner/header.
        if (view is NavigationView { HeaderCount: > 0 } navigation) found.Add(new($"{label}/header", navigation, "(header)", () => navigation.GetHeaderView(0).PerformClick()));
        if (view is TabLayout tabs)
        {
            for (var i = 0; i < tabs.TabCount; i++)
                if (tabs.GetTabAt(i) is var tab && (tab.Text ?? (tab.CustomView == null ? null : Texts(tab.CustomView))) is { } text)
                    found.Add(new($"{label}[{i}]", view, $"\"{text}\"" + (tab.IsSelected ? " [x]" : ""), tab.Select));
            return;
        }
        if (view is not ViewGroup group) return;
        var list = name != null && view is AdapterView or RecyclerView;
        var children = group.Children.OrderBy(c => c.Elevation).ToList();
        // A closed drawer shows only its content (the first child); a text field's layout stands for its unnamed field.
        if (view is DrawerLayout { IsOpen: false }) children = children.Take(1).ToList();
        if (view is TextInputLayout { EditText: { Id: -1 } field }) children.Remove(field);
        // Children are drawn by elevation, then as added; in a frame, the screen (fragment) drawn last covers those below it.
        if (view is FrameLayout && children.FindLastIndex(c => c.Visibility == ViewStates.Visible && HoldsFragment(c)) is var top and > 0)
            children = children.Where((c, i) => i >= top || !HoldsFragment(c)).ToList();
        for (var i = 0; i < children.Count; i++)
            if (list) Walk(children[i], $"{label}[{i}]/", found, $"{label}[{i}]");
            else Walk(children[i], row == null ? scope : row + "/", found);
    }

    static Android.Graphics.Bitmap Picture(View view) => (view as ImageView)?.Drawable is Android.Graphics.Drawables.BitmapDrawable { Bitmap: { IsRecycled: false } bitmap } ? bitmap : null;

    static int DarkPixels(Android.Graphics.Bitmap b) =>
        Enumerable.Range(0, b.Width * b.Height).Select(i => (uint)b.GetPixel(i % b.Width, i / b.Width)).Count(c => c >> 24 >= 128 && (c >> 16 & 255) < 128 && (c >> 8 & 255) < 128 && (c & 255) < 128);

    static bool TakesTouches(View view) => view.GetType().GetMethod(nameof(View.OnTouchEvent), [typeof(MotionEvent)]).DeclaringType != typeof(View);

    static string Texts(View view) => view.Visibility != ViewStates.Visible ? null
        : string.Join(" ", new[] { Text(view) }.Concat((view as ViewGroup)?.Children.Select(Texts) ?? []).Where(t => t != null)) is { Length: > 0 } all ? all : null;

    static string IdName(int id) =>
        ResourceTable.Find(id) is ("id", var name) ? name : LayoutInflater.AndroidIds.FirstOrDefault(a => a.Value == id).Key is { } framework ? "android:" + framework : null;

    static string Text(View view) => view switch
    {
        TextView t when t.Text.Length > 0 => t.Text,
        TextInputLayout { EditText.Text.Length: > 0 } l => l.EditText.Text,
        Toolbar t when !string.IsNullOrEmpty(t.Title) => t.Title,
        _ => null,
    };

    static void Print(TextWriter output)
    {
        output.WriteLine("== " + (ActivityThread.Current?.GetType().Name ?? "(the app has closed)"));
        foreach (var (name, view, item, _) in Screen())
        {
            if (item != null) { output.WriteLine(name + " " + item); continue; }
            var line = (name ?? "") + " " + view.GetType().Name;
            if (Text(view) is { } text) line += $" \"{text.ReplaceLineEndings(" | ")}\"";
            if (view switch { EditText { Text.Length: 0 } e => e.Hint, TextInputLayout { EditText.Text.Length: 0 } l => l.Hint, _ => null } is { Length: > 0 } hint) line += $" (hint \"{hint}\")";
            if (view switch { TextView t => t.Error, TextInputLayout l => l.Error, _ => null } is { Length: > 0 } error) line += $" (error \"{error}\")";
            if (Picture(view) is { } picture) line += $" (picture {picture.Width}x{picture.Height}, {DarkPixels(picture)} dark pixels)";
            if (view is CompoundButton c) line += c.Checked ? " [x]" : " [ ]";
            if (!view.Enabled) line += " (disabled)";
            output.WriteLine(line.TrimStart());
        }
        lock (Shown.Toasts) { foreach (var t in Shown.Toasts) output.WriteLine($"toast \"{t}\""); Shown.Toasts.Clear(); }
        lock (Shown.Snackbars) { foreach (var s in Shown.Snackbars) output.WriteLine($"snackbar \"{s}\""); Shown.Snackbars.Clear(); }
        // Other apps started (viewer, dialer, maps, mail …) are the result of their action.
        lock (Shown.Intents) { foreach (var i in Shown.Intents) output.WriteLine($"intent {i.Action} {i.Data} {i.Type}".TrimEnd()); Shown.Intents.Clear(); }
        lock (Launcher.Opened) { foreach (var u in Launcher.Opened) output.WriteLine($"open {u}"); Launcher.Opened.Clear(); }
        lock (Shown.Dialogs) Shown.Dialogs.RemoveAll(d => !d.IsShowing);
        output.Flush();
    }

    static Entry Find(string name) => Screen().FirstOrDefault(s => s.Name == name);

    /// <summary>A tap goes to the view, else up to the nearest clickable parent; a list row without its own handler is the list's item click.</summary>
    static bool Tap(string name)
    {
        if (Find(name) is not { } entry) return false;
        if (entry.Tap != null) { entry.Tap(); return true; }
        var view = entry.View;
        if (!view.Enabled) return true;
        if (view.OnCheckIsTextEditor()) view.RequestFocus();
        for (var v = view; v != null; v = v.Parent as View)
        {
            if (v.PerformClick()) return true;
            if (v.Parent is AdapterView list)
            {
                var position = list.IndexOfChild(v);
                list.PerformItemClick(v, position, list switch { AdapterView<IListAdapter> l => l.Adapter.GetItemId(position), AdapterView<ISpinnerAdapter> s => s.Adapter.GetItemId(position), _ => position });
                return true;
            }
        }
        return true;
    }

    /// <summary>Focuses the field and replaces its text as the keyboard would (input filters and watchers run).</summary>
    static bool TypeInto(string name, string text)
    {
        if ((Find(name)?.View is TextInputLayout layout ? layout.EditText : Find(name)?.View) is not TextView field) return false;
        field.RequestFocus();
        field.Edit(0, field.Text.Length, text);
        return true;
    }

    /// <summary>A long press goes to the view, else up to the nearest parent that takes it; a list row without its own handler is the list's item long click.</summary>
    static bool Hold(string name)
    {
        if (Find(name)?.View is not { } view) return false;
        for (var v = view; v != null && v.Enabled; v = v.Parent as View)
        {
            if (v.PerformLongClick()) return true;
            if (v.Parent is AdapterView list) return list.PerformItemLongClick(list.IndexOfChild(v)) || true;
        }
        return true;
    }

    /// <summary>One stroke of touches at the points (down, moves, up) as Android's input sends them: the deepest visible view that takes the down gets the rest.</summary>
    static bool Draw(TextWriter output, string name, string points)
    {
        if (Find(name)?.View is not { } view) return false;
        var at = points.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(',').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToList();
        if (at.Count < 2 || at.Any(p => p.Length != 2)) return Say(output, "draw <id> x1,y1 x2,y2 …: two points or more");
        View target = null;
        for (var i = 0; i < at.Count; i++)
        {
            var touch = MotionEvent.Obtain(0, 0, i == 0 ? MotionEventActions.Down : i == at.Count - 1 ? MotionEventActions.Up : MotionEventActions.Move, at[i][0], at[i][1], 0);
            if (i == 0) target = Touched(view, touch);
            else target?.DispatchTouchEvent(touch);
        }
        return true;
    }

    static View Touched(View view, MotionEvent down) => view.Visibility != ViewStates.Visible ? null
        : Enumerable.Reverse((view as ViewGroup)?.Children.ToList() ?? []).Select(c => Touched(c, down)).FirstOrDefault(t => t != null) ?? (view.DispatchTouchEvent(down) ? view : null);

    /// <summary>Queues a file of this machine for the next photo, video, gallery or file pick (the pickers' stand-in takes queued paths).</summary>
    static bool Pick(TextWriter output, string path)
    {
        if (!File.Exists(path)) return Say(output, "no such file: " + path);
        lock (Microsoft.Maui.Storage.FilePicker.Queued) Microsoft.Maui.Storage.FilePicker.Queued.Enqueue(Path.GetFullPath(path));
        return true;
    }

    /// <summary>Lets the given time pass with the main queue running, as a user waiting on the screen.</summary>
    static bool Wait(double seconds)
    {
        for (var end = Environment.TickCount64 + (long)(seconds * 1000); Environment.TickCount64 < end; Thread.Sleep(20)) MainQueue.RunPending();
        return true;
    }

    /// <summary>The stand-in device gets a position fix from here on (as an emulator's geo fix), in degrees.</summary>
    static bool Locate(string latitude, string longitude)
    {
        Android.Locations.LocationManager.TestLocation = new Android.Locations.Location(Android.Locations.LocationManager.GpsProvider)
        {
            Latitude = double.Parse(latitude, System.Globalization.CultureInfo.InvariantCulture), Longitude = double.Parse(longitude, System.Globalization.CultureInfo.InvariantCulture),
            Accuracy = 5, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        };
        return true;
    }

    static Firebase.Messaging.FirebaseMessagingService messaging;

    /// <summary>A data push (key=value pairs) reaches the app's messaging service, as Play services hand it over.</summary>
    static bool Push(string pairs)
    {
        messaging.OnMessageReceived(new Firebase.Messaging.RemoteMessage(pairs.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.ElementAtOrDefault(1) ?? "")));
        return true;
    }

    /// <summary>The back key closes an open popup list, else goes to the top dialog, else to the current activity.</summary>
    static bool Back()
    {
        if (Popup() is { } popup) popup.Dismiss();
        else if (Dialogs().FirstOrDefault() is { } dialog) dialog.OnBackPressed();
        else ActivityThread.Current?.OnBackPressed();
        return true;
    }
}
