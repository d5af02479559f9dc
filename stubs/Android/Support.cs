// Stand-in for the Android platform (cannot run here): the Android Support libraries (V4 fragments,
// V7 AppCompat, Design) as plain C#, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : global::Android.Views.ViewGroup
    {
        public SwipeRefreshLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public bool Refreshing { get; set; }
        public event EventHandler Refresh;
        /// <summary>
        /// Empty body. On Android this sets the colors of the refresh spinner.
        /// </summary>
        public void SetColorSchemeResources(params int[] colorResIds) { }

        /// <summary>What a pull does: shows the spinner and raises Refresh.</summary>
        internal void Pull() { Refreshing = true; Refresh?.Invoke(this, EventArgs.Empty); }
    }
}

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

    /// <summary>A fragment that shows the dialog OnCreateDialog makes.</summary>
    public class DialogFragment : Fragment
    {
        /// <summary>
        /// Returns null, so Show displays nothing unless a subclass overrides this. The support
        /// library's default builds a plain Dialog for the activity.
        /// </summary>
        public virtual Android.App.Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState) => null;
        /// <summary>
        /// This stub only sets the host and tag and shows whatever dialog OnCreateDialog returns,
        /// with null as the saved state. The support library instead commits a transaction that
        /// adds the fragment to the manager and builds the dialog during the fragment's lifecycle.
        /// </summary>
        public void Show(FragmentManager manager, string tag)
        {
            Host = manager.Engine.Activity;
            Tag = tag;
            Device.Run(() => OnCreateDialog(null)?.Show());
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentEngine Engine;
        internal FragmentManager(FragmentEngine e) { Engine = e; }
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Engine);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentEngine engine;
        readonly FragmentEngine.Record record = new FragmentEngine.Record();
        internal FragmentTransaction(FragmentEngine e) { engine = e; }
        public FragmentTransaction Replace(int containerId, Fragment f, string tag) { record.Add(containerId, f, tag); return this; }
        /// <summary>
        /// The name is ignored; only the back-stack flag is recorded.
        /// </summary>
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
        /// <summary>
        /// Empty body. In AppCompat this shows or hides the up arrow on the bar.
        /// </summary>
        public void SetDisplayHomeAsUpEnabled(bool on) { }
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
            /// <summary>
            /// Returns the same dialog on every call. The platform builder creates a new
            /// AlertDialog each time Create is called.
            /// </summary>
            public AlertDialog Create() => d;
        }
    }
}

namespace Android.Support.V7.Widget
{
    /// <summary>A list that binds every item through its adapter, and binds them all again on Notify*.</summary>
    public class RecyclerView : global::Android.Views.ViewGroup
    {
        public const int ScrollStateIdle = 0, ScrollStateDragging = 1;
        Adapter adapter;
        LayoutManager layout;
        readonly ItemAnimator animator = new SimpleItemAnimator();
        internal readonly List<OnScrollListener> ScrollListeners = new List<OnScrollListener>();
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();
        internal Helper.ItemTouchHelper Swiper;
        public RecyclerView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int style) : base(context, attrs) { }
        public void SetAdapter(Adapter a) { adapter?.Views.Remove(this); adapter = a; a?.Views.Add(this); RequestBind(); }
        public Adapter GetAdapter() => adapter;
        /// <summary>
        /// Binding here ignores the layout manager. A real RecyclerView with no layout manager lays
        /// out no rows.
        /// </summary>
        public void SetLayoutManager(LayoutManager l) => layout = l;
        public LayoutManager GetLayoutManager() => layout;
        public ItemAnimator GetItemAnimator() => animator;
        public void AddOnScrollListener(OnScrollListener l) => ScrollListeners.Add(l);
        public bool HasFixedSize { get; set; }
        public void ScrollToPosition(int position) { if (layout != null) layout.FirstVisible = position; }

        /// <summary>The row comes into view and the listeners see the scroll.</summary>
        public void SmoothScrollToPosition(int position)
        {
            ScrollToPosition(position);
            foreach (var l in ScrollListeners.ToList()) l.OnScrolled(this, 0, -1);
        }

        /// <summary>The rows on the screen, as a phone attaches only those: up to five from the first
        /// visible one (the stand-in keeps every row as a child, for the phone's screen).</summary>
        public new int ChildCount => Math.Max(0, Math.Min(5, base.ChildCount - (layout?.FirstVisible ?? 0)));
        /// <summary>
        /// Always returns 0. A real RecyclerView returns the horizontal scroll offset in pixels.
        /// </summary>
        public int ComputeHorizontalScrollOffset() => 0;

        /// <summary>What a drag to the end does: the last row comes into view; the listeners see dragging, the scroll, then idle.</summary>
        internal void ScrollToEnd()
        {
            ScrollToPosition(Math.Max(0, (adapter?.ItemCount ?? 0) - 1));
            foreach (var l in ScrollListeners.ToList()) l.OnScrollStateChanged(this, ScrollStateDragging);
            foreach (var l in ScrollListeners.ToList()) l.OnScrolled(this, 0, 1);
            foreach (var l in ScrollListeners.ToList()) l.OnScrollStateChanged(this, ScrollStateIdle);
        }

        public abstract class LayoutManager : Java.Lang.Object { internal int FirstVisible; }
        public abstract class ItemAnimator : Java.Lang.Object { }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        bool bindPending;

        /// <summary>Binds on the next UI turn, as a layout pass does, once however many changes come first.</summary>
        internal void RequestBind()
        {
            if (bindPending) return;
            bindPending = true;
            Device.Ui.Post(() => { bindPending = false; Bind(); });
        }

        internal void Bind()
        {
            var laidOut = Holders.ToList();
            RemoveAllViews();
            Holders.Clear();
            for (int i = 0; adapter != null && i < adapter.ItemCount; i++)
            {
                int type = adapter.GetItemViewType(i);
                // A real list rebinds the holder it has laid out in a row when the row keeps its type.
                var h = i < laidOut.Count && laidOut[i].ItemViewType == type ? laidOut[i] : adapter.OnCreateViewHolder(this, type);
                h.ItemView.Find(v => { v.Measure(0, 0); return false; });
                h.AdapterPosition = i;
                h.ItemViewType = type;
                Holders.Add(h);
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
            public void NotifyDataSetChanged() => Device.Run(() => Views.ForEach(v => v.RequestBind()));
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
            public int ItemViewType { get; internal set; }
        }
    }

    public class SimpleItemAnimator : RecyclerView.ItemAnimator
    {
        public bool SupportsChangeAnimations { get; set; } = true;
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;
        public LinearLayoutManager(Context context) { }
        /// <summary>
        /// Orientation and reverseLayout are ignored.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
        public int FindFirstVisibleItemPosition() => FirstVisible;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
    }

    public class StaggeredGridLayoutManager : RecyclerView.LayoutManager
    {
        public StaggeredGridLayoutManager(int spanCount, int orientation) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
        public class LayoutParams : global::Android.Views.ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h) { }
            public bool FullSpan { get; set; }
        }
    }

    /// <summary>The toolbar's search field: the phone types a query into it and may submit it.</summary>
    public class SearchView : global::Android.Views.ViewGroup
    {
        public SearchView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public string QueryHint { get; set; }
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        /// <summary>
        /// Both methods have empty bodies. On Android they attach the searchable configuration and
        /// drop the field's focus.
        /// </summary>
        public void SetSearchableInfo(Android.App.SearchableInfo info) { }
        public void ClearFocus() { }

        internal void SetQuery(string query, bool submit)
        {
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(query));
            if (submit) QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(query));
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            internal QueryTextSubmitEventArgs(string q) { Query = q; }
            public string Query { get; }
            public bool Handled { get; set; }
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            internal QueryTextChangeEventArgs(string q) { NewText = q; }
            public string NewText { get; }
            public bool Handled { get; set; }
        }
    }

    /// <summary>A menu over a view; its items appear on the phone's screen to be pressed.</summary>
    public class PopupMenu : Java.Lang.Object, IOverlay
    {
        readonly Context context;
        bool shown;
        /// <summary>
        /// The anchor is not stored. The menu is shown as an overlay rather than next to the view.
        /// </summary>
        public PopupMenu(Context context, global::Android.Views.View anchor) { this.context = context; }
        public global::Android.Views.IMenu Menu { get; } = new global::Android.Views.Menu();
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public void Inflate(int menuRes) => new global::Android.Views.MenuInflater(context).Inflate(menuRes, Menu);
        public void Show() { shown = true; Device.Show(this); }

        string IOverlay.Describe() => "popup menu";
        global::Android.Views.View IOverlay.Content => null;
        bool IOverlay.Alive => shown;
        List<(string, Action)> IOverlay.Buttons => ((global::Android.Views.Menu)Menu).Items.Where(i => i.IsVisible)
            .Select(i => (i.TitleFormatted + (i.IsChecked ? " (checked)" : ""), (Action)(() => { shown = false; Device.Hide(this); MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(i)); }))).ToList();

        public class MenuItemClickEventArgs : EventArgs
        {
            internal MenuItemClickEventArgs(global::Android.Views.IMenuItem item) { Item = item; }
            public global::Android.Views.IMenuItem Item { get; }
            public bool Handled { get; set; }
        }
    }

    public class Toolbar : global::Android.Views.ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public string Title { get; set; }
        /// <summary>
        /// Empty body. On Android this applies the given text style to the title.
        /// </summary>
        public void SetTitleTextAppearance(Context context, int resId) { }
        internal override void Init(AttributeSet a) { base.Init(a); Title = Res.Text(a["title"]); }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    /// <summary>Swipes rows: the phone's swipe calls the callback's OnSwiped for the row's holder.</summary>
    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Start = 16, End = 32;
        internal readonly Callback Handler;
        public ItemTouchHelper(Callback callback) { Handler = callback; }
        public void AttachToRecyclerView(RecyclerView view) => view.Swiper = this;

        public abstract class Callback : Java.Lang.Object
        {
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual void OnChildDraw(Android.Graphics.Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) { }
            /// <summary>
            /// Swipe flags shift to bit 8 and drag flags to bit 16, matching the support library.
            /// Unlike the library, this leaves the low byte empty, where the library also stores
            /// swipe|drag for the idle state. For example, with swipe Start|End (48) and no drag,
            /// the result is 12288 here and 12336 in the library.
            /// </summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => swipeFlags << 8 | dragFlags << 16;
        }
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
        /// <summary>
        /// The color is ignored and the snackbar returned unchanged.
        /// </summary>
        public Snackbar SetActionTextColor(Android.Graphics.Color c) => this;
        internal global::Android.App.Activity Owner => view.Context as global::Android.App.Activity;

        public class Callback : Java.Lang.Object
        {
            public virtual void OnDismissed(Snackbar snackbar, int evt) { }
        }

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
