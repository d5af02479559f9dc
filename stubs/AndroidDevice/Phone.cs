// Stand-in phone (cannot run Android here): starts the app's MainLauncher activity on the Android
// stand-in, runs its UI thread, presses views and dialog buttons, and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidDevice
{
    public sealed class Phone : IDisposable
    {
        static Phone running;

        /// <summary>Starts the app. dataDir holds the preferences (default $LANVINOR_PHONE_DATA or ~/.lanvinor-phone);
        /// app is the app assembly (default: LANVINOR.Mobile).</summary>
        public Phone(string dataDir = null, Assembly app = null)
        {
            if (running != null) throw new InvalidOperationException("another Phone is running; Quit it first");
            running = this;
            app ??= Assembly.Load("LANVINOR.Mobile");
            Device.Reset(app, dataDir);
            var main = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("no [Activity(MainLauncher = true)] in " + app.GetName().Name);
            Device.StartActivity(new Android.Content.Intent(null, main));
            Settle();
        }

        /// <summary>How long a command waits for the UI thread and background tasks to settle.</summary>
        public int SettleTimeoutMs { get; set; } = 15000;
        public Activity CurrentActivity => Ui(() => Device.Top);

        /// <summary>Runs f on the UI thread and returns its result.</summary>
        public T Ui<T>(Func<T> f) { T r = default; Device.Ui.Send(() => r = f()); return r; }

        /// <summary>Taps the view (its Touch, else its Click, when enabled). False when disabled or without a handler.</summary>
        public bool Tap(string id, int index = 0) => Command(() => Press(Need(id, index)));

        /// <summary>What a finger's tap does: the touch (down, then up) goes to the view; a view that does not take it is clicked.</summary>
        static bool Press(View v) => v.Enabled && (v.DispatchTouch(new MotionEvent(MotionEventActions.Down, 0, 0)) | v.DispatchTouch(new MotionEvent(MotionEventActions.Up, 0, 0)) || v.PerformClick());

        /// <summary>Taps row N of a list (its first view that takes a tap), or the view childId inside that row.</summary>
        public bool TapRow(string listId, int row, string childId = null) => Command(() =>
        {
            if (!(Need(listId, 0) is ViewGroup list) || row < 0 || row >= list.ChildCount)
                throw new InvalidOperationException("no row " + row + " in " + listId);
            var item = list.Children[row];
            var target = childId == null ? item.Find(v => v.Visibility == ViewStates.Visible && v.HasClick) ?? item
                : item.Find(v => v.Visibility == ViewStates.Visible && v.Id != 0 && Name(v.Id) == childId)
                ?? throw new InvalidOperationException("no view " + childId + " in row " + row + " of " + listId);
            return Press(target);
        });

        /// <summary>A drag on the view that an outer list takes over: the view gets the finger down and moving, then a cancel.</summary>
        public void Drag(string id, int index = 0) => Command(() =>
        {
            var v = Need(id, index);
            foreach (var a in new[] { MotionEventActions.Down, MotionEventActions.Move, MotionEventActions.Cancel }) v.DispatchTouch(new MotionEvent(a, 0, 0));
            return true;
        });

        /// <summary>Sets the open time or date dialog's picker: "HH:mm" or "yyyy-MM-dd".</summary>
        public void Pick(string value) => Command(() =>
        {
            var content = Device.Visible().LastOrDefault(o => o.Content is TimePicker || o.Content is DatePicker)?.Content
                ?? throw new InvalidOperationException("no time or date picker open");
            var t = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            if (content is TimePicker tp) { tp.Hour = t.Hour; tp.Minute = t.Minute; }
            else if (content is DatePicker dp) { dp.Year = t.Year; dp.Month = t.Month - 1; dp.DayOfMonth = t.Day; }
            return true;
        });

        /// <summary>Pulls a SwipeRefreshLayout down: it shows its spinner and raises Refresh.</summary>
        public void Refresh(string id) => Command(() =>
        {
            if (!(Need(id, 0) is Android.Support.V4.Widget.SwipeRefreshLayout s)) throw new InvalidOperationException(id + " is not a SwipeRefreshLayout");
            s.Pull();
            return true;
        });

        /// <summary>Scrolls a list to its end, as a drag does.</summary>
        public void ScrollToEnd(string listId) => Command(() =>
        {
            if (!(Need(listId, 0) is Android.Support.V7.Widget.RecyclerView r)) throw new InvalidOperationException(listId + " is not a list");
            r.ScrollToEnd();
            return true;
        });

        /// <summary>Swipes row N of a list to the start (left) or the end (right), through its ItemTouchHelper.</summary>
        public void Swipe(string listId, int row, bool toEnd = false) => Command(() =>
        {
            if (!(Need(listId, 0) is Android.Support.V7.Widget.RecyclerView r) || r.Swiper == null || row < 0 || row >= r.Holders.Count)
                throw new InvalidOperationException("no swipeable row " + row + " in " + listId);
            r.Swiper.Handler.OnSwiped(r.Holders[row], toEnd ? Android.Support.V7.Widget.Helper.ItemTouchHelper.End : Android.Support.V7.Widget.Helper.ItemTouchHelper.Start);
            return true;
        });

        /// <summary>True when the visible view id is a list (its rows can be tapped).</summary>
        public bool IsList(string id) => Ui(() => Visible().Any(v => v.Id != 0 && Name(v.Id) == id && IsListView(v)));

        static bool IsListView(View v) => v is Android.Support.V7.Widget.RecyclerView || v is ListView;

        /// <summary>Opens the toolbar's search view and types the query into it; submit presses search.</summary>
        public void Search(string query, bool submit = false) => Command(() =>
        {
            var a = Device.Top ?? throw new InvalidOperationException("no activity");
            a.BuildMenu();
            var item = a.Menu?.Items.FirstOrDefault(i => i.IsVisible && i.ActionView is Android.Support.V7.Widget.SearchView)
                ?? throw new InvalidOperationException("no search in the menu");
            item.ExpandActionView();
            ((Android.Support.V7.Widget.SearchView)item.ActionView).SetQuery(query, submit);
            return true;
        });

        /// <summary>Types into a text field key by key, replacing its text; each key raises TextChanged.</summary>
        public void Type(string id, string text) => Command(() =>
        {
            if (!(Need(id, 0) is EditText e)) throw new InvalidOperationException(id + " is not an EditText");
            if (!e.Enabled) return false;
            e.RequestFocus();
            if (e.Text.Length > 0) e.Text = "";
            foreach (var c in text ?? "") e.TypeKey(c);
            return true;
        });

        /// <summary>Presses the keyboard's action key in a text field: raises its EditorAction.</summary>
        public void Enter(string id) => Command(() =>
        {
            if (!(Need(id, 0) is EditText e)) throw new InvalidOperationException(id + " is not an EditText");
            e.PressEditorAction();
            return true;
        });

        /// <summary>Presses an options-menu item (or "home", the up button) by id name.</summary>
        public bool Menu(string id) => Command(() =>
        {
            var a = Device.Top ?? throw new InvalidOperationException("no activity");
            a.BuildMenu();
            var item = id == "home" ? new MenuItemHome()
                : (IMenuItem)a.Menu?.Items.FirstOrDefault(i => i.IsVisible && Name(i.ItemId) == id) ?? throw new InvalidOperationException("no menu item " + id);
            return item.IsEnabled && a.SelectMenu(item);
        });

        /// <summary>Turns the phone: the top activity's fragments are made again from their saved state.</summary>
        public void Rotate() => Command(() => { Device.Top.Recreate(); return true; });

        /// <summary>The Back key.</summary>
        public void Back() => Command(() => { Device.Back(); return true; });

        /// <summary>Presses a button or list item of the top dialog (or snackbar) by its text or index (as the screen numbers them).</summary>
        public void Dialog(string buttonTextOrIndex) => Command(() =>
        {
            var o = Device.Visible().LastOrDefault(x => x.Buttons.Count > 0) ?? throw new InvalidOperationException("no dialog with buttons");
            var b = o.Buttons;
            var i = int.TryParse(buttonTextOrIndex, out var n) ? n : b.FindIndex(x => string.Equals(x.text.Replace("[x] ", "").Replace("[ ] ", "").Replace("(o) ", "").Replace("( ) ", "").Replace(" (checked)", ""), buttonTextOrIndex, StringComparison.OrdinalIgnoreCase));
            if (i < 0 || i >= b.Count) throw new InvalidOperationException("no dialog button " + buttonTextOrIndex);
            b[i].press();
            return true;
        });

        /// <summary>Lets ms of time pass, then waits to settle.</summary>
        public void Wait(int ms = 500) { Thread.Sleep(ms); Settle(); }

        /// <summary>Waits until the condition (checked on the UI thread) holds; false on timeout.</summary>
        public bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            while (!Ui(condition))
            {
                if (Environment.TickCount64 > end) return false;
                Thread.Sleep(25);
            }
            Settle();
            return true;
        }

        public bool WaitFor(string text, int timeoutMs = 10000) => WaitFor(() => Render().Contains(text), timeoutMs);

        /// <summary>The current activity's visible views (id name, type, text) and any open dialog, toast or snackbar.</summary>
        public string Screen() => Ui(Render);

        public void Quit()
        {
            if (running != this) return;
            try { Device.Ui.Send(() => { foreach (var a in Device.Stack.AsEnumerable().Reverse().ToList()) { if (a.Resumed) a.DoPause(); a.DoDestroy(); } Device.Stack.Clear(); }); }
            finally { Device.Ui.Quit(); running = null; }
        }

        public void Dispose() => Quit();

        T Command<T>(Func<T> f)
        {
            int before;
            lock (Device.Ui.Errors) before = Device.Ui.Errors.Count;
            T r;
            try { r = Ui(f); }
            catch (TargetInvocationException e) when (e.InnerException is InvalidOperationException) { throw e.InnerException; }
            Settle(before);
            return r;
        }

        void Command(Action a) => Command(() => { a(); return true; });

        /// <summary>Waits until the UI queue is empty (nothing due within a second), no tracked
        /// background task runs, and that held for 60 ms; rethrows a crash of the UI thread.</summary>
        public void Settle() { int n; lock (Device.Ui.Errors) n = Device.Ui.Errors.Count; Settle(n); }

        void Settle(int errorsBefore)
        {
            var end = Environment.TickCount64 + SettleTimeoutMs;
            long quiet = -1;
            while (Environment.TickCount64 < end)
            {
                if (!Device.Ui.Idle(1000)) quiet = -1;
                else if (quiet < 0) quiet = Environment.TickCount64;
                else if (Environment.TickCount64 - quiet >= 60) break;
                Thread.Sleep(10);
            }
            lock (Device.Ui.Errors)
                if (Device.Ui.Errors.Count > errorsBefore)
                    throw new InvalidOperationException("the app crashed: " + Device.Ui.Errors[errorsBefore].Message, Device.Ui.Errors[errorsBefore]);
        }

        View Need(string id, int index) =>
            Visible().Where(v => v.Id != 0 && Name(v.Id) == id).Skip(index).FirstOrDefault()
            ?? throw new InvalidOperationException("no visible view " + id + (index > 0 ? " #" + index : ""));

        static string Name(int id) => Android.Runtime.Res.Name(id);

        /// <summary>Visible views: the top dialog's content first, then the activity's.</summary>
        static List<View> Visible()
        {
            var list = new List<View>();
            foreach (var o in Device.Visible().AsEnumerable().Reverse()) if (o.Content != null) Walk(o.Content, 0, list, null);
            if (Device.Top != null) Walk(Device.Top.Content, 0, list, null);
            return list;
        }

        static void Walk(View v, int depth, List<View> list, StringBuilder sb)
        {
            if (v.Visibility != ViewStates.Visible) return;
            list?.Add(v);
            var line = Line(v);
            if (sb != null && line != null) sb.Append(' ', 2 + depth * 2).AppendLine(line);
            if (sb != null && v is Com.Syncfusion.Charts.SfChart chart)
                foreach (var d in chart.Describe()) sb.Append(' ', 4 + depth * 2).AppendLine(d);
            if (!(v is ViewGroup g)) return;
            for (int i = 0; i < g.Children.Count; i++)
            {
                if (sb != null && IsListView(v) && g.Children[i].Visibility == ViewStates.Visible)
                    sb.Append(' ', 4 + depth * 2).Append("row ").Append(i).AppendLine(":");
                Walk(g.Children[i], line != null || IsListView(v) ? depth + 1 : depth, list, sb);
            }
        }

        /// <summary>One view on the screen: "id Type "text" [flags]"; views with neither id nor text are left out.</summary>
        static string Line(View v)
        {
            var text = v is TextView t ? t.Text : v is Android.Support.V7.Widget.Toolbar tb ? tb.Title : null;
            if (v.Id == 0 && string.IsNullOrEmpty(text) && !(v is TimePicker || v is DatePicker)) return null;
            var s = new StringBuilder();
            s.Append(v.Id != 0 ? Name(v.Id) ?? "0x" + v.Id.ToString("x") : "-").Append(' ').Append(v.GetType().Name);
            if (text != null) s.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            if (v is ImageView i && i.ImageResource != 0) s.Append(" src=").Append(Name(i.ImageResource));
            if (v is ImageView b && b.Bitmap != null) s.Append(" bitmap ").Append(b.Bitmap.Width).Append('x').Append(b.Bitmap.Height);
            if (v is Android.Webkit.WebView w) s.Append(" url=").Append(w.Url).Append(w.Script == null ? "" : " script=" + w.Script);
            if (v is TimePicker tp) s.Append(' ').Append(tp.Hour.ToString("00")).Append(':').Append(tp.Minute.ToString("00"));
            if (v is DatePicker dp) s.Append(' ').Append(dp.Year).Append('-').Append((dp.Month + 1).ToString("00")).Append('-').Append(dp.DayOfMonth.ToString("00"));
            if (v.BackgroundResource != 0) s.Append(" bg=").Append(Name(v.BackgroundResource));
            if (v is Android.Support.V4.Widget.SwipeRefreshLayout r && r.Refreshing) s.Append(" (refreshing)");
            if (v is ProgressBar p) s.Append(p.Indeterminate ? " (busy)" : " " + p.Progress + "%" + (p.ProgressTintList != null ? " " + p.ProgressTintList.Color : ""));
            if (!v.Enabled) s.Append(" (disabled)");
            return s.ToString();
        }

        static string Render()
        {
            var sb = new StringBuilder();
            var a = Device.Top;
            if (a == null) return "(no activity: the app is closed)\n";
            sb.Append('[').Append(a.GetType().Name).Append("] ").AppendLine(a.Title);
            foreach (var c in ((ViewGroup)a.Content).Children) Walk(c, 0, null, sb);
            a.BuildMenu();
            foreach (var m in a.Menu?.Items.Where(m => m.IsVisible) ?? Enumerable.Empty<Android.Views.MenuItem>())
                sb.Append("menu: ").Append(Name(m.ItemId)).Append(" \"").Append(m.TitleFormatted).Append('"').AppendLine(m.IsChecked ? " (checked)" : "");
            foreach (var o in Device.Visible())
            {
                sb.AppendLine(o.Describe());
                if (o.Content != null) Walk(o.Content, 1, null, sb);
                var b = o.Buttons;
                for (int i = 0; i < b.Count; i++) sb.Append("  [").Append(i).Append("] ").AppendLine(b[i].text);
            }
            return sb.ToString();
        }

        /// <summary>The up button, which the activity receives as Android.Resource.Id.Home.</summary>
        sealed class MenuItemHome : Java.Lang.Object, IMenuItem
        {
            public int ItemId => Android.Resource.Id.Home;
            public string TitleFormatted => "home";
            public View ActionView => null;
            public bool IsVisible => true;
            public bool IsChecked => false;
            public bool IsEnabled => true;
            public IMenuItem SetVisible(bool v) => this;
            public IMenuItem SetChecked(bool v) => this;
            public IMenuItem SetEnabled(bool v) => this;
            public IMenuItem SetTitle(string t) => this;
            public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener l) => this;
            public bool ExpandActionView() => false;
            public bool CollapseActionView() => false;
        }
    }
}
