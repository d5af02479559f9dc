// Stand-in for the Android platform (cannot run here): the Android Support libraries (V4 fragments,
// V7 AppCompat, Design) as plain C#, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Support.V4.Widget { internal class Placeholder { } }

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager manager;
        public FragmentManager SupportFragmentManager => manager ??= new FragmentManager(SupportFrags ??= new FragmentEngine(this));
    }

    public class Fragment : FragmentBase
    {
        public FragmentActivity Activity => Host as FragmentActivity;
        public FragmentManager FragmentManager => Activity?.SupportFragmentManager;
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentEngine engine;
        internal FragmentManager(FragmentEngine e) { engine = e; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(engine);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentEngine engine;
        readonly FragmentEngine.Record record = new FragmentEngine.Record();
        internal FragmentTransaction(FragmentEngine e) { engine = e; }
        public FragmentTransaction Replace(int containerId, Fragment f, string tag) { record.Add(containerId, f, tag); return this; }
        public FragmentTransaction AddToBackStack(string name) { record.Back = true; return this; }
        public int Commit() => engine.Commit(record);
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }
        public void SetSupportActionBar(V7.Widget.Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
            if (toolbar != null && toolbar.Title == null) toolbar.Title = Title;
        }
        internal override void OnTitleChanged(string t) { if (SupportActionBar != null) SupportActionBar.Title = t; }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal readonly V7.Widget.Toolbar Toolbar;
        internal ActionBar(V7.Widget.Toolbar t) { Toolbar = t; }
        public string Title { get => Toolbar.Title; set => Toolbar.Title = value; }
        internal bool HomeAsUp;
        public void SetDisplayHomeAsUpEnabled(bool on) => HomeAsUp = on;
        public void SetDisplayShowHomeEnabled(bool on) { }
        public void Hide() => Toolbar.Visibility = Android.Views.ViewStates.Gone;
        public void Show() => Toolbar.Visibility = Android.Views.ViewStates.Visible;
    }

    public class AlertDialog : Android.App.Dialog
    {
        public AlertDialog(Context context) : base(context) { }
        public void SetMessage(string message) => Message = message;
        public void SetView(global::Android.Views.View view) => View = view;
        public Button GetButton(int whichButton) => ButtonView(whichButton);

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog d;
            public Builder(Context context) { d = new AlertDialog(context); }
            public Builder SetTitle(string t) { d.TitleText = t; return this; }
            public Builder SetMessage(string m) { d.Message = m; return this; }
            public Builder SetView(global::Android.Views.View v) { d.View = v; return this; }
            public Builder SetCancelable(bool c) { d.Cancelable = c; return this; }
            public Builder SetPositiveButton(string t, EventHandler<DialogClickEventArgs> h) { d.SetButtonView(-1, t, h); return this; }
            public Builder SetNegativeButton(string t, EventHandler<DialogClickEventArgs> h) { d.SetButtonView(-2, t, h); return this; }
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> h) { d.Items = items; d.Choice = checkedItem; d.ItemClick = h; return this; }
            public Builder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> h) { d.Items = items; d.Checked = checkedItems ?? new bool[items.Length]; d.MultiClick = h; return this; }
            public AlertDialog Create() => d;
        }
    }
}

namespace Android.Support.V7.Widget
{
    /// <summary>A list that binds every item through its adapter, and binds them all again on Notify*.</summary>
    public class RecyclerView : global::Android.Views.ViewGroup
    {
        Adapter adapter;
        public RecyclerView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int style) : base(context, attrs) { }
        public void SetAdapter(Adapter a) { adapter?.Views.Remove(this); adapter = a; a?.Views.Add(this); Bind(); }
        public Adapter GetAdapter() => adapter;

        internal void Bind()
        {
            RemoveAllViews();
            for (int i = 0; adapter != null && i < adapter.ItemCount; i++)
            {
                var h = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                h.AdapterPosition = i;
                adapter.OnBindViewHolder(h, i);
                if (h.ItemView.Parent == null) AddView(h.ItemView);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();
            public abstract int ItemCount { get; }
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(global::Android.Views.ViewGroup parent, int viewType);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public void NotifyDataSetChanged() => Device.Run(() => Views.ForEach(v => v.Bind()));
            public void NotifyItemChanged(int position) => NotifyDataSetChanged();
            public void NotifyItemInserted(int position) => NotifyDataSetChanged();
            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
            public void NotifyItemRangeInserted(int start, int count) => NotifyDataSetChanged();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(global::Android.Views.View itemView) { ItemView = itemView; }
            public global::Android.Views.View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }
    }

    public class Toolbar : global::Android.Views.ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public string Title { get; set; }
        public void SetTitleTextAppearance(Context context, int resId) { }
        internal override void Init(AttributeSet a) { base.Init(a); Title = Res.Text(a["title"]); }
    }
}

namespace Android.Support.Design.Widget
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public void Show() => Visibility = global::Android.Views.ViewStates.Visible;
        public void Hide() => Visibility = global::Android.Views.ViewStates.Gone;
    }

    public class CoordinatorLayout : global::Android.Views.ViewGroup
    {
        public CoordinatorLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
    }

    /// <summary>A message bar on the screen with an optional action the phone can press.</summary>
    public class Snackbar : BaseTransientBottomBar, IOverlay
    {
        readonly string text;
        readonly int duration;
        string action;
        Action<global::Android.Views.View> onAction;
        long until;
        bool shown;
        readonly global::Android.Views.View view;

        Snackbar(global::Android.Views.View view, string text, int duration) { this.view = view; this.text = text; this.duration = duration; }
        public static Snackbar Make(global::Android.Views.View view, string text, int duration) => new Snackbar(view, text, duration);
        public Snackbar SetAction(string text, Action<global::Android.Views.View> click) { action = text; onAction = click; return this; }
        public Snackbar SetActionTextColor(Android.Graphics.Color c) => this;

        public void Show()
        {
            shown = true;
            until = Environment.TickCount64 + (duration == LengthShort ? 1500 : duration == LengthLong ? 2750 : duration > 0 ? duration : 0);
            Device.Show(this);
        }
        public void Dismiss() { shown = false; Device.Hide(this); }

        string IOverlay.Describe() => "snackbar: " + text;
        global::Android.Views.View IOverlay.Content => null;
        bool IOverlay.Alive => shown && (duration == LengthIndefinite || Environment.TickCount64 < until);
        List<(string, Action)> IOverlay.Buttons => action == null ? new List<(string, Action)>()
            : new List<(string, Action)> { (action, () => { onAction?.Invoke(view); Dismiss(); }) };
    }
}
