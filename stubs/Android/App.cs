// Stand-in for the Android platform (cannot run here): activities, platform fragments and
// dialogs, with their lifecycles run on the one UI thread; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// Activities own a content frame and one FragmentEngine per fragment hierarchy. Transactions
    /// are recorded, then run on a later UI turn by the engine. The engine attaches fragments into
    /// views found in the activity, detaches whatever their containers showed, and keeps back-stack
    /// records that Pop undoes in reverse. The Do* methods carry the activity's lifecycle to every
    /// added fragment, and a resume or any fragment-menu change posts a rebuild of the single
    /// options menu. Dialogs hand themselves to Device as overlays whose items and buttons are
    /// pressed as actions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
    }

    public class Activity : Context
    {
        readonly FrameLayout content;
        LayoutInflater inflater;
        FragmentManager fragmentManager;
        FragmentEngine frags;
        string title;
        bool menuDirty = true, stopped;
        internal FragmentEngine SupportFrags;
        internal Menu Menu;
        internal bool Resumed;

        public Activity()
        {
            content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
        }

        public Intent Intent { get; set; }
        public View CurrentFocus { get; internal set; }
        public LayoutInflater LayoutInflater => inflater ??= new LayoutInflater(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(Frags);
        internal FragmentEngine Frags => frags ??= new FragmentEngine(this);
        public ComponentName ComponentName => new ComponentName(PackageName, GetType().FullName);
        internal ViewGroup Content => content;

        public string Title
        {
            get => title ?? Device.Attr(GetType())?.Label ?? GetType().Name;
            set { title = value; OnTitleChanged(value); }
        }
        internal virtual void OnTitleChanged(string t) { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Back: collapses an open action view, else pops a fragment back stack (support first), else finishes.</summary>
        internal void OnBackPressed()
        {
            var open = Menu?.Items.FirstOrDefault(i => i.Expanded);
            if (open != null) { open.CollapseActionView(); return; }
            if (!(SupportFrags?.Pop() ?? false) && !(frags?.Pop() ?? false)) Finish();
        }

        public void SetContentView(int layoutResId) { content.RemoveAllViews(); LayoutInflater.Inflate(layoutResId, content, true); }
        public void SetContentView(View view) { content.RemoveAllViews(); content.AddView(view); }
        public T FindViewById<T>(int id) where T : View => content.FindViewById<T>(id);
        public void Finish() => Device.Finish(this);
        public void RunOnUiThread(Action action) => Device.Run(action);

        internal void InvalidateOptionsMenu()
        {
            menuDirty = true;
            Device.Run(() => Device.Ui.Post(BuildMenu));
        }

        internal IEnumerable<FragmentBase> Fragments() =>
            (frags?.Added ?? new List<FragmentBase>()).Concat(SupportFrags?.Added ?? new List<FragmentBase>()).ToList();

        internal void BuildMenu()
        {
            if (!menuDirty || !Resumed) return;
            menuDirty = false;
            // One menu for the activity's life, cleared and made again, as on a phone.
            Menu ??= new Menu();
            Menu.Clear();
            OnCreateOptionsMenu(Menu);
            foreach (var f in Fragments().Where(f => f.HasOptionsMenu)) f.OnCreateOptionsMenu(Menu, MenuInflater);
        }

        /// <summary>What a rotation does to the fragments: each saves its state and a new one is made
        /// from it with the empty constructor; the stand-in keeps the activity itself.</summary>
        public void Recreate() { frags?.Recreate(); SupportFrags?.Recreate(); }

        internal bool SelectMenu(IMenuItem item) =>
            OnOptionsItemSelected(item) || Fragments().Any(f => f.HasOptionsMenu && f.OnOptionsItemSelected(item));

        /// <summary>
        /// Always passes a null state; Android passes the saved Bundle when it re-creates an
        /// activity.
        /// </summary>
        internal void DoCreate() => OnCreate(null);
        internal void DoResume()
        {
            stopped = false;
            Resumed = true;
            OnResume();
            foreach (var f in Fragments()) f.OnResume();
            InvalidateOptionsMenu();
        }
        internal void DoPause() { foreach (var f in Fragments()) f.OnPause(); Resumed = false; }
        internal void DoStop() { foreach (var f in Fragments()) f.OnStop(); stopped = true; }
        internal void DoDestroy()
        {
            if (!stopped) DoStop();
            foreach (var f in Fragments()) { f.OnDestroyView(); f.OnDestroy(); }
        }
    }

    public class Fragment : FragmentBase
    {
        public Activity Activity => Host;
        public FragmentManager FragmentManager => Host?.FragmentManager;
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentEngine engine;
        internal FragmentManager(FragmentEngine e) { engine = e; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(engine);
        public void PopBackStack() => Device.Ui.Post(() => engine.Pop());
        public Fragment FindFragmentById(int id) => engine.Added.OfType<Fragment>().LastOrDefault(f => f.Id == id);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentEngine engine;
        readonly FragmentEngine.Record record = new FragmentEngine.Record();
        internal FragmentTransaction(FragmentEngine e) { engine = e; }
        public FragmentTransaction Replace(int containerId, Fragment f) => Replace(containerId, f, null);
        public FragmentTransaction Replace(int containerId, Fragment f, string tag) { record.Add(containerId, f, tag); return this; }
        /// <summary>Takes away what f's container shows (null stands for no fragment to add).</summary>
        public FragmentTransaction Remove(Fragment f) { record.Add(f.Id, null, null); return this; }
        /// <summary>
        /// Both animation ids are dropped and nothing is animated; Android plays them on the
        /// fragments that enter and leave.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        /// <summary>
        /// The name is dropped, so back-stack entries here have no name; Android keeps it so a pop
        /// can go back to a named entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { record.Back = true; return this; }
        /// <summary>
        /// Returns a running count of commits whether or not AddToBackStack was called; Android
        /// returns the back-stack entry's id only when it was, and a negative number otherwise.
        /// </summary>
        public int Commit() => engine.Commit(record);
    }

    /// <summary>Base of all dialogs: title, message, content view, buttons and list items.</summary>
    public class Dialog : Java.Lang.Object, IOverlay
    {
        internal readonly Activity Owner;
        internal string TitleText, Message;
        internal View View;
        internal bool Cancelable = true, Showing;
        internal readonly List<Button> ButtonViews = new List<Button>();
        internal string[] Items;
        internal bool[] Checked;
        internal EventHandler<DialogClickEventArgs> ItemClick;
        internal EventHandler<DialogMultiChoiceClickEventArgs> MultiClick;
        internal int Choice = -2;

        public Dialog(Context context) { Context = context; Owner = context as Activity; }
        public Context Context { get; }
        public Window Window { get; } = new Window();
        public event EventHandler CancelEvent;

        public virtual void Show() { Showing = true; Device.Show(this); }
        public void Dismiss()
        {
            if (!Showing) return;
            Showing = false;
            Device.Hide(this);
        }
        public void Cancel() { CancelEvent?.Invoke(this, EventArgs.Empty); Dismiss(); }
        public void SetTitle(string title) => TitleText = title;
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetContentView(View view) => View = view;

        internal void SetButtonView(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            ButtonViews.RemoveAll(b => (int)b.Tag == which);
            var button = new Button(Context) { Text = text, Tag = which };
            button.Click += (s, e) => { handler?.Invoke(this, new DialogClickEventArgs(which)); Dismiss(); };
            ButtonViews.Add(button);
            ButtonViews.Sort((a, b) => ((int)b.Tag).CompareTo((int)a.Tag));
        }

        internal Button ButtonView(int which) => ButtonViews.FirstOrDefault(b => (int)b.Tag == which);

        void Press(int i)
        {
            if (MultiClick != null)
            {
                Checked[i] = !Checked[i];
                MultiClick(this, new DialogMultiChoiceClickEventArgs(i, Checked[i]));
                return;
            }
            if (Choice != -2) Choice = i;
            ItemClick?.Invoke(this, new DialogClickEventArgs(i));
            if (Choice == -2) Dismiss();
        }

        string IOverlay.Describe() => "dialog: " + string.Join(" | ", new[] { TitleText, Message }.Where(s => !string.IsNullOrEmpty(s)));
        View IOverlay.Content => View;
        bool IOverlay.Alive => Showing;
        List<(string, Action)> IOverlay.Buttons =>
            (Items ?? new string[0]).Select((t, i) => (MultiClick != null ? (Checked[i] ? "[x] " : "[ ] ") + t : Choice != -2 ? (Choice == i ? "(o) " : "( ) ") + t : t, (Action)(() => Press(i))))
            .Concat(ButtonViews.Select(b => (b.Text + (b.Enabled ? "" : " (disabled)"), (Action)(() => b.PerformClick())))).ToList();
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }
        public void SetMessage(string message) => Message = message;
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => SetButtonView(whichButton, text, handler);
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButtonView(-1, text, handler);

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog d;
            public Builder(Context context) { d = new AlertDialog(context); }
            public Builder SetView(View v) { d.View = v; return this; }
            public AlertDialog Create() => d;
        }
    }

    /// <summary>A time dialog: its TimePicker starts at the given time; OK reports the picker's time.</summary>
    public class TimePickerDialog : AlertDialog
    {
        /// <summary>
        /// is24HourView is ignored here; Android uses it to choose a 24-hour or AM/PM clock.
        /// </summary>
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            var picker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            View = picker;
            SetButtonView(-1, "OK", (s, e) => listener.OnTimeSet(picker, picker.Hour, picker.Minute));
        }

        public interface IOnTimeSetListener { void OnTimeSet(TimePicker view, int hourOfDay, int minute); }
    }

    /// <summary>A date dialog (zero-based month, as on a phone): OK reports the picker's date.</summary>
    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            var picker = new DatePicker(context) { Year = year, Month = month, DayOfMonth = dayOfMonth };
            View = picker;
            SetButtonView(-1, "OK", (s, e) => listener.OnDateSet(picker, picker.Year, picker.Month, picker.DayOfMonth));
        }

        public interface IOnDateSetListener { void OnDateSet(DatePicker view, int year, int month, int dayOfMonth); }
    }

    public class SearchableInfo : Java.Lang.Object { }

    public class SearchManager : Java.Lang.Object
    {
        /// <summary>
        /// Always a new empty SearchableInfo here; Android gives null when the component declares
        /// no searchable configuration.
        /// </summary>
        public SearchableInfo GetSearchableInfo(ComponentName componentName) => new SearchableInfo();
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate) =>
            Show(context, title, message, indeterminate, false);

        /// <summary>
        /// indeterminate is ignored and the dialog keeps no progress value; Android applies it to
        /// the dialog's progress bar.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var d = new ProgressDialog(context);
            d.SetTitle(title);
            d.SetMessage(message);
            d.SetCancelable(cancelable);
            d.Show();
            return d;
        }
    }
}

namespace Android.Runtime
{
    /// <summary>What both fragment hierarchies (platform and Support V4) share: state and lifecycle.</summary>
    public abstract class FragmentBase : Java.Lang.Object
    {
        internal App.Activity Host;
        internal bool Created;
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public View View { get; internal set; }
        public Bundle Arguments { get; set; }
        public bool HasOptionsMenu { get; set; }
        /// <summary>Added to an activity that is resumed.</summary>
        public bool IsResumed => Host != null && Host.Resumed && Host.Fragments().Contains(this);
        public Context Context => Host;
        public Content.Res.Resources Resources => Host?.Resources;
        public void StartActivity(Intent intent) => Device.StartActivity(intent);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }

    /// <summary>One fragment manager: runs transactions, keeps the back stack, puts views in containers.</summary>
    internal sealed class FragmentEngine
    {
        internal sealed class Record
        {
            internal readonly List<(int container, FragmentBase f, string tag, List<FragmentBase> removed)> Ops = new List<(int, FragmentBase, string, List<FragmentBase>)>();
            internal bool Back;
            internal void Add(int c, FragmentBase f, string tag) => Ops.Add((c, f, tag, new List<FragmentBase>()));
        }

        readonly App.Activity act;
        internal App.Activity Activity => act;
        internal readonly List<FragmentBase> Added = new List<FragmentBase>();
        internal readonly List<Record> Stack = new List<Record>();
        int commits;
        internal FragmentEngine(App.Activity a) { act = a; }

        /// <summary>Commit is asynchronous, as on a phone: the transaction runs on the next UI turn.</summary>
        internal int Commit(Record r) { Device.Ui.Post(() => Run(r)); return ++commits; }

        void Run(Record r)
        {
            foreach (var op in r.Ops)
            {
                foreach (var old in Added.Where(x => x.Id == op.container && x != op.f).ToList()) { op.removed.Add(old); Detach(old, r.Back); }
                if (op.f != null) Attach(op.f, op.container, op.tag);
            }
            if (r.Back) Stack.Add(r);
            // As on a phone, the menu is made again only when a fragment with a menu comes or goes.
            if (r.Ops.Any(op => op.f?.HasOptionsMenu == true || op.removed.Any(x => x.HasOptionsMenu))) act.InvalidateOptionsMenu();
        }

        internal bool Pop()
        {
            if (Stack.Count == 0) return false;
            var r = Stack[^1];
            Stack.RemoveAt(Stack.Count - 1);
            foreach (var op in Enumerable.Reverse(r.Ops))
            {
                Detach(op.f, false);
                foreach (var old in op.removed) Attach(old, op.container, old.Tag);
            }
            act.InvalidateOptionsMenu();
            return true;
        }

        internal void Recreate()
        {
            foreach (var f in Added.ToList())
            {
                var state = new Bundle();
                f.OnSaveInstanceState(state);
                Detach(f, false);
                Attach((FragmentBase)Activator.CreateInstance(f.GetType()), f.Id, f.Tag, state);
            }
        }

        void Attach(FragmentBase f, int container, string tag, Bundle state = null)
        {
            var parent = act.FindViewById<ViewGroup>(container)
                ?? throw new ArgumentException("No view found for id 0x" + container.ToString("x") + " (" + Res.Name(container) + ") for fragment " + f.GetType().Name);
            f.Host = act;
            f.Id = container;
            f.Tag = tag ?? f.Tag;
            Added.Add(f);
            if (!f.Created) { f.Created = true; f.OnCreate(state); }
            f.View = f.OnCreateView(act.LayoutInflater, parent, state);
            if (f.View != null) parent.AddView(f.View);
            f.OnViewStateRestored(state);
            if (act.Resumed) f.OnResume();
        }

        void Detach(FragmentBase f, bool keep)
        {
            if (!Added.Remove(f)) return;
            if (act.Resumed) f.OnPause();
            f.OnStop();
            f.View?.Parent?.RemoveView(f.View);
            f.OnDestroyView();
            f.View = null;
            if (keep) return;
            f.OnDestroy();
            f.Created = false;
            f.Host = null;
        }
    }
}
