// Stand-in for the Android platform (cannot run here): the device core that the phone drives —
// one UI thread, the activity stack, on-screen overlays, resources read from the app assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Preferences { internal class Placeholder { } }
namespace Android.Database { internal class Placeholder { } }
namespace Android.Media { internal class Placeholder { } }
namespace Android.Net { internal class Placeholder { } }
namespace Android.Support.V4.View { internal class Placeholder { } }
namespace Android.Support.V7.View.Menu { internal class Placeholder { } }
namespace Android.Support.Design.Chip { internal class Placeholder { } }

namespace Android.OS
{
    /// <summary>The UI thread: a queue of (due time, action) run one at a time on its own thread.</summary>
    public sealed class Looper
    {
        internal static Looper MainLooper => Runtime.Device.Ui;
        readonly object gate = new object();
        readonly List<(long due, long seq, Action run)> queue = new List<(long, long, Action)>();
        readonly Thread thread;
        long seq;
        bool quit, running;
        internal readonly Runtime.Tracker Pool = new Runtime.Tracker();
        internal readonly List<Exception> Errors = new List<Exception>();

        internal Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        static long Now => Environment.TickCount64;
        internal bool IsCurrent => Thread.CurrentThread == thread;

        internal void Post(Action a, long delay = 0)
        {
            lock (gate) { queue.Add((Now + Math.Max(0, delay), seq++, a)); Monitor.PulseAll(gate); }
        }

        internal void Remove(Action a) { lock (gate) queue.RemoveAll(x => Equals(x.run, a)); }

        /// <summary>Runs the action on the UI thread and waits; its exception is rethrown here.</summary>
        internal void Send(Action a)
        {
            if (IsCurrent) { a(); return; }
            Exception err = null;
            using var done = new ManualResetEventSlim();
            Post(() => { try { a(); } catch (Exception e) { err = e; } finally { done.Set(); } });
            done.Wait();
            if (err != null) throw new TargetInvocationException(err.Message, err);
        }

        /// <summary>True when nothing runs, nothing is due within horizon ms and no tracked task is pending.</summary>
        internal bool Idle(long horizon)
        {
            lock (gate) return !running && Pool.Busy == 0 && !queue.Any(x => x.due <= Now + horizon);
        }

        internal void Quit() { lock (gate) { quit = true; Monitor.PulseAll(gate); } if (!IsCurrent) thread.Join(2000); }

        void Loop()
        {
            while (true)
            {
                Action a;
                lock (gate)
                {
                    while (true)
                    {
                        if (quit) return;
                        var next = queue.OrderBy(x => x.due).ThenBy(x => x.seq).FirstOrDefault();
                        if (next.run != null && next.due <= Now)
                        {
                            queue.Remove(next);
                            a = next.run;
                            running = true;
                            break;
                        }
                        Monitor.Wait(gate, next.run == null ? -1 : (int)Math.Max(1, next.due - Now));
                    }
                }
                // Each item runs as a task of the tracking scheduler, so Task.Factory.StartNew and
                // ContinueWith called from UI code are counted until they finish.
                var t = new Task(a);
                t.RunSynchronously(Pool);
                // A UI action that throws is recorded in Errors and written to standard error, and
                // the loop carries on with the next item. On Android, an uncaught exception on the
                // main thread ends the app.
                if (t.Exception != null)
                {
                    var e = t.Exception.InnerException;
                    lock (Errors) Errors.Add(e);
                    Console.Error.WriteLine("UI thread exception: " + e);
                }
                lock (gate) { running = false; Monitor.PulseAll(gate); }
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;
        /// <summary>
        /// Binds to the main looper whatever thread calls it. On Android, the parameterless Handler
        /// takes the calling thread's looper and throws on a thread that has none.
        /// </summary>
        public Handler() : this(Looper.MainLooper) { }
        public Handler(Looper l) { looper = l; }
        /// <summary>
        /// Returns true even after the looper has quit. Android's Handler.post returns false once
        /// its looper is exiting.
        /// </summary>
        public bool Post(Action a) { looper.Post(a); return true; }
        public bool PostDelayed(Action a, long ms) { looper.Post(a, ms); return true; }
        public void RemoveCallbacks(Action a) => looper.Remove(a);
    }
}

namespace Android.Runtime
{
    /// <summary>Task scheduler that runs work on the thread pool and counts what is queued or running.</summary>
    internal sealed class Tracker : TaskScheduler
    {
        internal int Busy;
        protected override void QueueTask(Task t)
        {
            Interlocked.Increment(ref Busy);
            ThreadPool.UnsafeQueueUserWorkItem(_ => { try { TryExecuteTask(t); } finally { Interlocked.Decrement(ref Busy); } }, null);
        }
        protected override bool TryExecuteTaskInline(Task t, bool queued) => TryExecuteTask(t);
        protected override IEnumerable<Task> GetScheduledTasks() => Array.Empty<Task>();
    }

    /// <summary>Something shown over the activity: a dialog, toast, snackbar or notice.</summary>
    internal interface IOverlay
    {
        string Describe();
        List<(string text, Action press)> Buttons { get; }
        View Content { get; }
        bool Alive { get; }
    }

    /// <summary>The phone's state: app assembly, data folder, UI thread, activity stack and overlays.</summary>
    internal static class Device
    {
        internal static Assembly App;
        internal static string DataDir = Environment.GetEnvironmentVariable("LANVINOR_PHONE_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lanvinor-phone");
        internal static Looper Ui = new Looper();
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<IOverlay> Overlays = new List<IOverlay>();
        internal static readonly Dictionary<string, Content.SharedPreferences> Prefs = new Dictionary<string, Content.SharedPreferences>();

        internal static Activity Top => Stack.LastOrDefault();

        internal static void Reset(Assembly app, string dataDir)
        {
            Ui?.Quit();
            Ui = new Looper();
            App = app;
            if (dataDir != null) DataDir = dataDir;
            Stack.Clear();
            lock (Overlays) Overlays.Clear();
            lock (Prefs) Prefs.Clear();
            Res.Load(app);
        }

        internal static void Show(IOverlay o) { lock (Overlays) { Overlays.Remove(o); Overlays.Add(o); } }
        internal static void Hide(IOverlay o) { lock (Overlays) Overlays.Remove(o); }
        internal static List<IOverlay> Visible() { lock (Overlays) { Overlays.RemoveAll(o => !o.Alive); return Overlays.ToList(); } }

        internal static void Run(Action a) { if (Ui.IsCurrent) a(); else Ui.Post(a); }

        internal static void StartActivity(Intent it) => Ui.Post(() => Launch(it));

        static void Launch(Intent it)
        {
            var type = it.Component;
            if (type == null)
            {
                Show(new Widget.Notice("intent " + it.Action + " " + string.Join(" ", it.Extras.Keys().Select(k => k + "=" + it.Extras.Get(k))), 3500));
                return;
            }
            var flags = it.Flags;
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
                foreach (var a in Stack.AsEnumerable().Reverse().ToList()) Destroy(a);
            else if (flags.HasFlag(ActivityFlags.ClearTop))
            {
                int i = Stack.FindLastIndex(a => a.GetType() == type);
                if (i >= 0) foreach (var a in Stack.Skip(i).Reverse().ToList()) Destroy(a);
            }
            var prev = Top;
            if (prev != null && prev.Resumed) prev.DoPause();
            var act = (Activity)Activator.CreateInstance(type);
            act.Intent = it;
            Stack.Add(act);
            act.DoCreate();
            act.DoResume();
            if (prev != null && Stack.Contains(prev))
            {
                prev.DoStop();
                if (Attr(prev.GetType())?.NoHistory == true) Destroy(prev);
            }
        }

        internal static ActivityAttribute Attr(Type t) => t.GetCustomAttribute<ActivityAttribute>();

        internal static void Finish(Activity a) => Ui.Post(() =>
        {
            if (!Stack.Contains(a)) return;
            bool top = a == Top;
            Destroy(a);
            if (top && Top != null) Top.DoResume();
        });

        static void Destroy(Activity a)
        {
            if (a.Resumed) a.DoPause();
            a.DoDestroy();
            Stack.Remove(a);
            lock (Overlays) Overlays.RemoveAll(o => o is Dialog d && d.Owner == a || o is Support.Design.Widget.Snackbar s && s.Owner == a);
        }

        /// <summary>The Back key: cancels a cancelable dialog, else the activity handles it.</summary>
        internal static void Back()
        {
            var d = Visible().OfType<Dialog>().LastOrDefault();
            if (d != null) { if (d.Cancelable) d.Cancel(); return; }
            Top?.OnBackPressed();
        }
    }

    /// <summary>The app's resources: the generated Resource class and the embedded XML files.</summary>
    internal static class Res
    {
        static readonly Dictionary<int, (string kind, string name)> names = new Dictionary<int, (string, string)>();
        static readonly Dictionary<(string, string), int> ids = new Dictionary<(string, string), int>();
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static readonly Dictionary<string, string> folders = new Dictionary<string, string>
        { ["Layout"] = "layout", ["Menu"] = "menu", ["Animation"] = "anim", ["Animator"] = "animator", ["Xml"] = "xml", ["Drawable"] = "drawable" };

        internal static void Load(Assembly app)
        {
            names.Clear(); ids.Clear(); values.Clear();
            Add(typeof(Android.Resource));
            var r = app?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            if (r != null) Add(r);
            if (app == null) return;
            foreach (var n in app.GetManifestResourceNames().Where(n => n.StartsWith("values")))
                foreach (var e in XDocument.Load(app.GetManifestResourceStream(n)).Root.Elements())
                    if (e.Attribute("name") != null) values[e.Name.LocalName + "/" + e.Attribute("name").Value] = e.Value;
        }

        static void Add(Type r)
        {
            foreach (var k in r.GetNestedTypes())
                foreach (var f in k.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int v = (int)f.GetValue(null);
                    names.TryAdd(v, (k.Name, f.Name));
                    ids[(k.Name, f.Name)] = v;
                }
        }

        internal static string Name(int id) => names.TryGetValue(id, out var n) ? n.name : null;
        internal static string Kind(int id) => names.TryGetValue(id, out var n) ? n.kind : null;

        internal static int Id(string kind, string name) =>
            ids.TryGetValue((kind, name), out var v) ? v
            : ids.FirstOrDefault(p => p.Key.Item1 == kind && string.Equals(p.Key.Item2, name, StringComparison.OrdinalIgnoreCase)).Value;

        /// <summary>"@+id/x", "@id/x", "@android:id/home", "@string/x"... to an id (0 when unknown).</summary>
        internal static int Ref(string v)
        {
            if (v == null || !v.StartsWith("@")) return 0;
            var parts = v.TrimStart('@', '+').Replace("android:", "").Split('/');
            var kind = parts[0] switch { "anim" => "Animation", "attr" => "Attribute", "dimen" => "Dimension", var k => char.ToUpper(k[0]) + k.Substring(1) };
            return parts.Length == 2 ? Id(kind, parts[1]) : 0;
        }

        /// <summary>Text of an attribute: "@string/x" resolved from values/*.xml, else as written.</summary>
        internal static string Text(string v) =>
            v != null && v.StartsWith("@string/") && values.TryGetValue("string/" + v.Substring(8), out var s) ? s : v;

        internal static XDocument Xml(int id)
        {
            if (!names.TryGetValue(id, out var n) || !folders.TryGetValue(n.kind, out var dir))
                throw new Content.Res.Resources.NotFoundException("no XML resource 0x" + id.ToString("x"));
            var s = Device.App?.GetManifestResourceStream(dir + "/" + n.name + ".xml")
                ?? throw new Content.Res.Resources.NotFoundException(dir + "/" + n.name + ".xml is not embedded");
            using (s) return XDocument.Load(s);
        }

        internal static Stream Manifest() => Device.App?.GetManifestResourceStream("AndroidManifest.xml");
    }
}
