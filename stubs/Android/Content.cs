// Stand-in for the Android platform (cannot run here): Context, Intent, preferences, Bundle,
// package info and resources, as plain C#.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android
{
    /// <summary>
    /// GetSharedPreferences keeps one SharedPreferences per name in Device.Prefs; each one loads
    /// its JSON file once, and each editor Commit rewrites the whole file under a lock on its map.
    /// Bundle's typed getters give the default when the stored value has another type. PackageName
    /// and GetPackageInfo reload the manifest on each access.
    /// </summary>
    public static class Resource
    {
        public static class Id { public const int Home = 16908332; public const int Content = 16908290; }
        public static class Attribute { public const int ColumnWidth = 16843031; public const int SelectableItemBackground = 16843534; }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string SearchService = "search";

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (Device.Prefs)
            {
                if (!Device.Prefs.TryGetValue(name, out var p)) Device.Prefs[name] = p = new SharedPreferences(name);
                return p;
            }
        }

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            InputMethodService => new Views.InputMethods.InputMethodManager(),
            SearchService => new App.SearchManager(),
            _ => null
        };

        public virtual void StartActivity(Intent intent) => Device.StartActivity(intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual Res.Resources Resources { get; } = new Res.Resources();
        public Res.Resources.Theme Theme { get; } = new Res.Resources.Theme();
        public Res.TypedArray ObtainStyledAttributes(Util.IAttributeSet set, int[] attrs) => new Res.TypedArray(this, set, attrs);
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => PackageManager.Manifest?.Attribute("package")?.Value;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraText = "android.intent.extra.TEXT";
        public Intent() { }
        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        internal Type Component;
        public string Action { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; } = new Bundle();
        public Intent PutExtra(string k, string v) { Extras.Put(k, v); return this; }
        public Intent PutExtra(string k, bool v) { Extras.Put(k, v); return this; }
        public Intent PutExtra(string k, int v) { Extras.Put(k, v); return this; }
        public Intent PutExtra(string k, long v) { Extras.Put(k, v); return this; }
        public Intent PutExtra(string k, float v) { Extras.Put(k, v); return this; }
        public Intent PutExtra(string k, double v) { Extras.Put(k, v); return this; }
        public bool GetBooleanExtra(string k, bool d) => Extras.GetBoolean(k, d);
        public Intent SetFlags(ActivityFlags f) { Flags = f; return this; }
        public Intent SetType(string t) { Type = t; return this; }
        /// <summary>
        /// Returns the target itself; Android wraps it in a new chooser intent carrying the target
        /// and the title.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, ClearTask = 0x8000, SingleTop = 0x20000000 }
    public enum FileCreationMode { Private = 0 }
    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class DialogMultiChoiceClickEventArgs : DialogClickEventArgs
    {
        public DialogMultiChoiceClickEventArgs(int which, bool isChecked) : base(which) { IsChecked = isChecked; }
        public bool IsChecked { get; }
    }

    public class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The class name is dropped here; Android keeps it.
        /// </summary>
        public ComponentName(string package, string cls) { PackageName = package; }
        public string PackageName { get; }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        float GetFloat(string key, float defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
    }

    /// <summary>Preferences kept in DataDir/shared_prefs/NAME.json, so a restarted phone sees them.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string file;
        readonly Dictionary<string, JsonElement> map = new Dictionary<string, JsonElement>();

        internal SharedPreferences(string name)
        {
            file = Path.Combine(Device.DataDir, "shared_prefs", name + ".json");
            if (File.Exists(file))
                map = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file));
        }

        JsonElement? Get(string k) { lock (map) return map.TryGetValue(k, out var v) ? v : null; }
        /// <summary>
        /// A stored value of another kind gives the default here; Android throws
        /// ClassCastException.
        /// </summary>
        public string GetString(string k, string d) => Get(k) is JsonElement e && e.ValueKind == JsonValueKind.String ? e.GetString() : d;
        public bool GetBoolean(string k, bool d) => Get(k) is JsonElement e && (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) ? e.GetBoolean() : d;
        public int GetInt(string k, int d) => Get(k) is JsonElement e && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : d;
        public float GetFloat(string k, float d) => Get(k) is JsonElement e && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : d;
        public bool Contains(string k) => Get(k) != null;
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences p;
            readonly Dictionary<string, object> puts = new Dictionary<string, object>();
            bool clear;
            internal Editor(SharedPreferences p) { this.p = p; }
            ISharedPreferencesEditor Put(string k, object v) { puts[k] = v; return this; }
            public ISharedPreferencesEditor PutString(string k, string v) => Put(k, v);
            public ISharedPreferencesEditor PutBoolean(string k, bool v) => Put(k, v);
            public ISharedPreferencesEditor PutInt(string k, int v) => Put(k, v);
            public ISharedPreferencesEditor PutFloat(string k, float v) => Put(k, v);
            public ISharedPreferencesEditor Remove(string k) => Put(k, null);
            public ISharedPreferencesEditor Clear() { clear = true; return this; }

            public bool Commit()
            {
                lock (p.map)
                {
                    if (clear) p.map.Clear();
                    foreach (var kv in puts)
                        if (kv.Value == null) p.map.Remove(kv.Key);
                        else p.map[kv.Key] = JsonSerializer.SerializeToElement(kv.Value);
                    Directory.CreateDirectory(Path.GetDirectoryName(p.file));
                    File.WriteAllText(p.file, JsonSerializer.Serialize(p.map));
                }
                // Always true; a failed write throws from File.WriteAllText instead of returning
                // false as on Android.
                return true;
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();

        public class Theme : Java.Lang.Object
        {
            /// <summary>
            /// Always false, leaving outValue untouched; Android fills it and returns true when the
            /// theme defines the attribute.
            /// </summary>
            public bool ResolveAttribute(int resid, Util.TypedValue outValue, bool resolveRefs) => false;
        }

        public class NotFoundException : System.Exception { public NotFoundException(string m) : base(m) { } }
    }

    /// <summary>A view's colour in each of its states; here one colour for all of them.</summary>
    public class ColorStateList : Java.Lang.Object
    {
        internal Graphics.Color Color;
        public static ColorStateList ValueOf(Graphics.Color color) => new ColorStateList { Color = color };
    }
}

namespace Android.Content.Res
{
    /// <summary>The values of the asked attributes from a layout element, by their framework names.</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly Context context;
        readonly Util.IAttributeSet set;
        readonly int[] attrs;
        internal TypedArray(Context context, Util.IAttributeSet set, int[] attrs) { this.context = context; this.set = set; this.attrs = attrs; }

        /// <summary>"120dp" → pixels; the default when the attribute is absent.</summary>
        public int GetDimensionPixelSize(int index, int defValue)
        {
            var name = Runtime.Res.Name(attrs[index]);
            var v = (set as Util.AttributeSet)?[char.ToLower(name[0]) + name.Substring(1)];
            if (v == null || !float.TryParse(new string(v.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n)) return defValue;
            // Truncates toward zero and reads any unit but px and sp as dp: at density 1.5, "3dp"
            // gives 4, where Android rounds to 5.
            return (int)(v.EndsWith("px") ? n : n * (v.EndsWith("sp") ? context.Resources.DisplayMetrics.ScaledDensity : context.Resources.DisplayMetrics.Density));
        }

        public void Recycle() { }
    }
}

namespace Android.Content.PM
{
    public enum PackageInfoFlags { }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    /// <summary>Answers from the app's AndroidManifest.xml, embedded in the app assembly.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal XElement Manifest
        {
            get { using var s = Runtime.Res.Manifest(); return s == null ? null : XDocument.Load(s).Root; }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = Manifest;
            // Any name but the app's own package throws here; Android answers for every installed
            // package.
            if (m == null || m.Attribute("package")?.Value != packageName) throw new NameNotFoundException(packageName);
            XNamespace a = "http://schemas.android.com/apk/res/android";
            return new PackageInfo { PackageName = packageName, VersionName = m.Attribute(a + "versionName")?.Value };
        }

        public class NameNotFoundException : System.Exception { public NameNotFoundException(string m) : base(m) { } }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        internal void Put(string k, object v) => map[k] = v;
        internal object Get(string k) => map.TryGetValue(k, out var v) ? v : null;
        public bool ContainsKey(string k) => map.ContainsKey(k);
        public ICollection<string> Keys() => map.Keys;
        T Get<T>(string k, T d) => map.TryGetValue(k, out var v) && v is T t ? t : d;
        public void PutString(string k, string v) => Put(k, v);
        public void PutInt(string k, int v) => Put(k, v);
        public void PutFloat(string k, float v) => Put(k, v);
        public void PutBoolean(string k, bool v) => Put(k, v);
        public string GetString(string k) => Get<string>(k, null);
        public int GetInt(string k, int d = 0) => Get(k, d);
        public float GetFloat(string k, float d = 0) => Get(k, d);
        public bool GetBoolean(string k, bool d = false) => Get(k, d);
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26 }

    public static class Build
    {
        /// <summary>
        /// Always API 26 (O) here, so version checks against N or M take the newer path.
        /// </summary>
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.O; }
    }

    public interface IBinder { }
}
