// Stand-in for Android: Android.Content.Res, only the members the app calls. Resource ids, layouts
// and values come from the app's generated designer assembly (see ResourceTable).
namespace Android.Content.Res;

using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Color = global::Android.Graphics.Color;
using DisplayMetrics = global::Android.Util.DisplayMetrics;
using Drawable = global::Android.Graphics.Drawables.Drawable;
using IAttributeSet = global::Android.Util.IAttributeSet;
using LocaleList = global::Android.OS.LocaleList;
using Object = global::Java.Lang.Object;
using TypedValue = global::Android.Util.TypedValue;

/// <summary>
/// The app's resources: ids by reflection over _Microsoft.Android.Resource.Designer.Resource, files
/// (res/layout/x.xml …) and merged values (res/values/*.xml, later project wins) embedded in that assembly.
/// </summary>
public static class ResourceTable
{
    public const string DesignerAssembly = "_Microsoft.Android.Resource.Designer";
    static readonly Dictionary<string, string> kinds = new()
    {
        ["Layout"] = "layout", ["Id"] = "id", ["String"] = "string", ["Color"] = "color", ["Dimension"] = "dimen",
        ["Drawable"] = "drawable", ["Style"] = "style", ["Attribute"] = "attr", ["Animation"] = "anim", ["Menu"] = "menu",
        ["Raw"] = "raw", ["Array"] = "array", ["Boolean"] = "bool", ["Integer"] = "integer", ["Plurals"] = "plurals",
        ["Mipmap"] = "mipmap", ["Font"] = "font", ["Xml"] = "xml", ["Animator"] = "animator", ["Transition"] = "transition",
    };
    static Assembly designer;
    static Dictionary<int, (string Type, string Name)> names;
    static Dictionary<(string, string), int> ids;
    static Dictionary<(string, string), XElement> values;

    static Assembly Designer => designer ??= Assembly.Load(DesignerAssembly);

    static void LoadIds()
    {
        if (names != null) return;
        var byId = new Dictionary<int, (string, string)>();
        var byName = new Dictionary<(string, string), int>();
        var root = Designer.GetType(DesignerAssembly + ".Resource", true);
        foreach (var nested in root.GetNestedTypes())
        {
            var kind = kinds.TryGetValue(nested.Name, out var k) ? k : nested.Name.ToLowerInvariant();
            foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                if (f.FieldType == typeof(int) && f.GetValue(null) is int id)
                {
                    byId.TryAdd(id, (kind, f.Name));
                    byName[(kind, f.Name)] = id;
                }
        }
        ids = byName;
        names = byId;
    }

    /// <summary>("layout", "main") for an id, or null.</summary>
    public static (string Type, string Name)? Find(int id) { LoadIds(); return names.TryGetValue(id, out var n) ? n : null; }

    public static (string Type, string Name) Get(int id) => Find(id) ?? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));

    public static int Id(string type, string name) { LoadIds(); return ids.TryGetValue((type, name), out var id) ? id : 0; }

    public static IEnumerable<string> FileNames() => Designer.GetManifestResourceNames();

    public static Stream Open(string path) => Designer.GetManifestResourceStream(path) ?? throw new Resources.NotFoundException(path);

    public static XElement Xml(string path) { using var s = Open(path); return XDocument.Load(s).Root; }

    /// <summary>The file of a layout, menu, anim … resource id.</summary>
    public static XElement Xml(int id) { var (type, name) = Get(id); return Xml($"res/{type}/{name}.xml"); }

    /// <summary>The merged values element (&lt;string&gt;, &lt;color&gt; …) of a type and name, or null.</summary>
    public static XElement Value(string type, string name)
    {
        if (values == null)
        {
            var merged = new Dictionary<(string, string), XElement>();
            foreach (var file in Designer.GetManifestResourceNames().Where(n => n.StartsWith("res/values/")).OrderBy(n => n, StringComparer.Ordinal))
                foreach (var e in Xml(file).Elements())
                {
                    var t = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                    if (t == "integer-array" || t == "string-array") t = "array";
                    if (e.Attribute("name") is { } n) merged[(t, n.Value)] = e;
                }
            values = merged;
        }
        return values.TryGetValue((type, name), out var v) ? v : null;
    }

    public static XElement Value(int id) { var (type, name) = Get(id); return Value(type, name) ?? throw new Resources.NotFoundException(type + "/" + name); }

    /// <summary>Resolves "@type/name" references and string escapes.</summary>
    public static string Text(string raw)
    {
        if (raw == null) return null;
        if (raw.StartsWith("@") && raw.Contains('/'))
        {
            var parts = raw.TrimStart('@', '+').Split('/');
            var type = parts[0].Replace("android:", "");
            return Value(type, parts[1]) is { } v ? Text(v.Value) : raw;
        }
        raw = raw.Trim();
        if (raw.Length > 1 && raw[0] == '"' && raw[^1] == '"') raw = raw[1..^1];
        return raw.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@");
    }

    public static int ParseColor(string raw)
    {
        raw = Text(raw);
        if (raw == "@android:color/white") return -1;
        if (raw == "@android:color/black") return unchecked((int)0xFF000000);
        if (raw == "@android:color/transparent") return 0;
        return Color.ParseColor(raw).ToArgb();
    }

    public static float ParseDimension(string raw, DisplayMetrics metrics)
    {
        raw = Text(raw);
        var unit = new string(raw.SkipWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
        var number = float.Parse(raw[..^unit.Length], CultureInfo.InvariantCulture);
        return unit is "dp" or "dip" ? number * metrics.Density : unit == "sp" ? number * metrics.ScaledDensity : number;
    }
}
public class Resources : Object
{
    /// <summary>
    /// Android's Resources.getSystem holds only framework resources, but this instance reads the
    /// app's resource table like any other.
    /// </summary>
    public static Resources System { get; } = new Resources();
    public virtual Configuration Configuration { get; } = new Configuration();
    public virtual DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    public virtual string GetString(int id) => ResourceTable.Text(ResourceTable.Value(id).Value);
    public virtual string GetString(int id, params object[] formatArgs) => JavaFormat(GetString(id), formatArgs);
    public virtual string[] GetStringArray(int id) => ResourceTable.Value(id).Elements("item").Select(e => ResourceTable.Text(e.Value)).ToArray();
    public virtual string GetQuantityString(int id, int quantity, params object[] formatArgs)
    {
        var items = ResourceTable.Value(id).Elements("item").ToList();
        // Only zero, one and other are chosen, from the number alone. Android picks by the
        // locale's plural rules, so in English 0 takes other even when a zero item exists.
        var item = items.FirstOrDefault(e => (string)e.Attribute("quantity") == (quantity == 1 ? "one" : quantity == 0 ? "zero" : "other"))
            ?? items.FirstOrDefault(e => (string)e.Attribute("quantity") == "other") ?? items.First();
        return JavaFormat(ResourceTable.Text(item.Value), formatArgs);
    }
    public virtual bool GetBoolean(int id) => bool.Parse(ResourceTable.Text(ResourceTable.Value(id).Value));
    public virtual int GetInteger(int id) => int.Parse(ResourceTable.Text(ResourceTable.Value(id).Value), CultureInfo.InvariantCulture);
    /// <summary>
    /// The theme argument is ignored. Every framework colour id in this range other than the two
    /// listed in FrameworkColor gives 0 instead of the platform's colour.
    /// </summary>
    public virtual int GetColor(int id, Theme theme = null) => id is >= 0x01060000 and < 0x01070000 ? FrameworkColor(id) : ResourceTable.ParseColor(ResourceTable.Value(id).Value);
    public virtual float GetDimension(int id) => ResourceTable.ParseDimension(ResourceTable.Value(id).Value, DisplayMetrics);
    /// <summary>
    /// Math.Round sends halves to even and can give 0 for a small non-zero size. Android rounds
    /// halves away from zero and turns such a size into 1 or -1.
    /// </summary>
    public virtual int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
    public virtual int GetDimensionPixelOffset(int id) => (int)GetDimension(id);
    /// <summary>A drawable resource is a blank shape; a colour resource a ColorDrawable.</summary>
    public virtual Drawable GetDrawable(int id, Theme theme = null)
    {
        var (type, _) = ResourceTable.Get(id);
        return type == "color" ? new global::Android.Graphics.Drawables.ColorDrawable(new Color(GetColor(id))) : new global::Android.Graphics.Drawables.GradientDrawable { ResourceId = id };
    }
    public virtual int GetIdentifier(string name, string defType, string defPackage)
    {
        // defPackage and any package prefix in name are ignored, so a name is looked up by its
        // type and entry alone.
        var parts = name.Split(':').Last().Split('/');
        return parts.Length == 2 ? ResourceTable.Id(parts[0], parts[1]) : ResourceTable.Id(defType, parts[0]);
    }
    public virtual string GetResourceName(int id) { var (type, name) = ResourceTable.Get(id); return $"{Android.Content.Context.DefaultPackageName}:{type}/{name}"; }
    public virtual string GetResourceEntryName(int id) => ResourceTable.Get(id).Name;
    public virtual Stream OpenRawResource(int id)
    {
        var (type, name) = ResourceTable.Get(id);
        return ResourceTable.Open(ResourceTable.FileNames().FirstOrDefault(n => n.StartsWith($"res/{type}/{name}.")) ?? throw new NotFoundException(name));
    }
    static int FrameworkColor(int id) => id switch { 17170443 => -1, 17170444 => unchecked((int)0xFF000000), _ => 0 };

    /// <summary>Java's %s, %d, %1$s … placeholders filled in.</summary>
    internal static string JavaFormat(string format, object[] args)
    {
        // With no arguments the text comes back as is, so %% stays doubled where Java's
        // String.format would give %. Only the s, d and f conversions are filled in, and others
        // stay as written.
        if (args == null || args.Length == 0) return format;
        var next = 0;
        return global::System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?(\.\d+)?([sdf%])", m =>
        {
            if (m.Groups[3].Value == "%") return "%";
            var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
            var arg = args[index];
            return m.Groups[3].Value == "f" && arg is IFormattable f ? f.ToString("F" + (m.Groups[2].Success ? m.Groups[2].Value[1..] : "6"), CultureInfo.CurrentCulture) : Convert.ToString(arg, CultureInfo.CurrentCulture);
        });
    }

    public class NotFoundException : global::Java.Lang.RuntimeException
    {
        public NotFoundException(string message) : base(message) { }
    }
    public class Theme : Object
    {
        /// <summary>
        /// defStyleAttr and defStyleRes are ignored, so no default style fills the attributes that
        /// the view does not set.
        /// </summary>
        public virtual TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);
        public virtual TypedArray ObtainStyledAttributes(int resId, int[] attrs) => new TypedArray(null, attrs, resId == 0 ? null : ResourceTable.Value(resId));
        /// <summary>Theme attributes are not resolved: no theme is read.</summary>
        public virtual bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) => false;
    }
}
/// <summary>The values of a styleable's attributes, read from a view's layout attributes or a style.</summary>
public class TypedArray : Object
{
    readonly IAttributeSet set;
    readonly int[] attrs;
    readonly System.Xml.Linq.XElement style;
    public TypedArray(IAttributeSet set, int[] attrs, System.Xml.Linq.XElement style = null) { this.set = set; this.attrs = attrs; this.style = style; }
    /// <summary>The attribute as written on the view, else as an item of the style.</summary>
    string Raw(int index)
    {
        if (index >= attrs.Length || ResourceTable.Find(attrs[index]) is not { } n) return null;
        return set?.GetAttributeValue(null, n.Name) ?? style?.Elements("item").FirstOrDefault(i => ((string)i.Attribute("name"))?.Split(':').Last() == n.Name)?.Value;
    }
    public virtual string GetString(int index) => Raw(index) is { } r ? ResourceTable.Text(r) : null;
    public virtual Color GetColor(int index, int defValue) => new Color(Raw(index) is { } r ? ResourceTable.ParseColor(r) : defValue);
    /// <summary>
    /// Converts with a fresh DisplayMetrics rather than the display's and truncates the result,
    /// where Android rounds using the real metrics.
    /// </summary>
    public virtual int GetDimensionPixelSize(int index, int defValue) => Raw(index) is { } r ? (int)ResourceTable.ParseDimension(r, new DisplayMetrics()) : defValue;
    public virtual int GetInt(int index, int defValue) => Raw(index) is { } r && int.TryParse(ResourceTable.Text(r), out var v) ? v : defValue;
    public virtual bool GetBoolean(int index, bool defValue) => Raw(index) is { } r && bool.TryParse(ResourceTable.Text(r), out var v) ? v : defValue;
    public virtual int GetResourceId(int index, int defValue) => Raw(index) is { } r && r.StartsWith("@") ? ResourceTable.Id(r.TrimStart('@', '+').Split('/')[0], r.Split('/')[1]) : defValue;
    public virtual Drawable GetDrawable(int index) => GetResourceId(index, 0) is var id && id != 0 ? Resources.System.GetDrawable(id) : null;
    public virtual void Recycle() { }
}
public class ColorStateList : Object
{
    public ColorStateList(int color) { DefaultColor = color; }
    public int DefaultColor { get; }
    public static ColorStateList ValueOf(Color color) => new ColorStateList(color.ToArgb());
    public virtual ColorStateList WithAlpha(int alpha) => new ColorStateList((DefaultColor & 0xFFFFFF) | (alpha << 24));
}
public class Configuration : Object
{
    public virtual LocaleList Locales { get; set; } = new LocaleList();
    public virtual int Orientation { get; set; } = 1;
}
