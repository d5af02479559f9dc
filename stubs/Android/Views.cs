// Stand-in for the Android platform (cannot run here): views keep their state, no drawing;
// LayoutInflater builds view trees from the app's layout XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public View(Context context) : this(context, null) { }
        public View(Context context, IAttributeSet attrs) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public float Alpha { get; set; } = 1;
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewGroup Parent { get; internal set; }
        public Animation Animation { get; private set; }
        /// <summary>
        /// Always null in this stub, unlike Android, which returns the token of the window the view
        /// is attached to.
        /// </summary>
        public IBinder WindowToken => null;
        /// <summary>Name of the drawable given by SetBackgroundResource, for the screen.</summary>
        internal int BackgroundResource;

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        IOnTouchListener touchListener;

        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        /// <summary>
        /// Fixed at 0 in this stub, like Top and ScrollX, where Android reports the view's laid-out
        /// position and scroll offset.
        /// </summary>
        public int Left => 0;
        public int Top => 0;
        public int Right => MeasuredWidth;
        public int Bottom => MeasuredHeight;
        public int ScrollX => 0;
        public bool VerticalScrollBarEnabled { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;

        /// <summary>No layout pass: a view measures as its fixed size, else as the screen's width and no height.</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Both measure specs are ignored here, whereas Android's default OnMeasure sizes the
            // view from the specs it is given.
            MeasuredWidth = LayoutParameters?.Width > 0 ? LayoutParameters.Width : Context.Resources.DisplayMetrics.WidthPixels;
            MeasuredHeight = Math.Max(0, LayoutParameters?.Height ?? 0);
        }

        /// <summary>What a touch does: the listener first, else the Touch event.</summary>
        internal bool DispatchTouch(MotionEvent e)
        {
            if (touchListener != null && touchListener.OnTouch(this, e)) return true;
            var args = new TouchEventArgs(true, e);
            Touch?.Invoke(this, args);
            return Touch != null && args.Handled;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public void SetBackgroundResource(int id) { BackgroundResource = id; Background = new Drawable(); }
        public void SetBackgroundColor(Color c) { BackgroundResource = 0; Background = new Drawable(); }
        public void BringToFront() => Parent?.MoveToFront(this);
        /// <summary>
        /// Does nothing in this stub; Android schedules a new layout pass.
        /// </summary>
        public void RequestLayout() { }
        public bool RequestFocus() { if (Context is App.Activity a) a.CurrentFocus = this; return true; }
        /// <summary>
        /// Only stores the animation, which never runs here, unlike Android.
        /// </summary>
        public void StartAnimation(Animation a) { Animation = a; }
        public bool Post(Action a) { Device.Run(() => Device.Ui.Post(a)); return true; }

        /// <summary>What a tap does: raises Click when the view is enabled.</summary>
        public virtual bool PerformClick()
        {
            // Unlike Android, whose PerformClick calls the click listener without checking the
            // enabled state, this stub returns false for a disabled view.
            if (!Enabled) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        internal bool HasClick => Click != null;

        public T FindViewById<T>(int id) where T : View => (T)Find(v => v.Id == id);
        public View FindViewById(int id) => Find(v => v.Id == id);
        public View FindViewWithTag(Java.Lang.Object tag) => Find(v => v.Tag != null && v.Tag.Equals(tag));
        internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;

        /// <summary>Applies the XML attributes that views keep: id, tag, visibility, enabled, background...</summary>
        internal virtual void Init(AttributeSet a)
        {
            Id = Res.Ref(a["id"]);
            if (a["tag"] != null) Tag = Res.Text(a["tag"]);
            Visibility = a["visibility"] switch { "invisible" => ViewStates.Invisible, "gone" => ViewStates.Gone, _ => ViewStates.Visible };
            Enabled = a["enabled"] != "false";
            Clickable = a["clickable"] == "true";
            if (float.TryParse(a["alpha"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var al)) Alpha = al;
            if (Res.Ref(a["background"]) is int b && b != 0) SetBackgroundResource(b);
        }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;
        internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }
        public MotionEventActions Action { get; }
        public float GetX() => x;
        public float GetY() => y;
        /// <summary>
        /// Always 0 here, and GetHistoricalY returns the current Y for any position; Android keeps
        /// batched past samples.
        /// </summary>
        public int HistorySize => 0;
        public float GetHistoricalY(int pos) => y;
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public int WindowAnimations { get; set; }
        /// <summary>
        /// Copies only width, height and animations and returns 0, where Android copies every field
        /// and returns a mask of the fields that changed.
        /// </summary>
        public int CopyFrom(WindowManagerLayoutParams o) { Width = o.Width; Height = o.Height; WindowAnimations = o.WindowAnimations; return 0; }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public int ChildCount => children.Count;
        internal IReadOnlyList<View> Children => children;

        public virtual void AddView(View v) => AddView(v, -1);
        public virtual void AddView(View v, int index)
        {
            if (v.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
            // Defaults a child to match_parent width and wrap_content height, where Android's
            // ViewGroup default is wrap_content for both.
            v.LayoutParameters ??= MakeParams(-1, -2);
            v.Parent = this;
            children.Insert(index < 0 ? children.Count : index, v);
        }
        public void AddView(View v, LayoutParams p) { v.LayoutParameters = p; AddView(v); }
        internal void RemoveView(View v) { if (children.Remove(v)) v.Parent = null; }
        public virtual void RemoveAllViews() { foreach (var c in children) c.Parent = null; children.Clear(); }
        internal void MoveToFront(View v) { if (children.Remove(v)) children.Add(v); }

        internal override View Find(Func<View, bool> match)
        {
            if (match(this)) return this;
            foreach (var c in children) { var r = c.Find(match); if (r != null) return r; }
            return null;
        }

        /// <summary>The LayoutParams type children of this group get.</summary>
        internal virtual LayoutParams MakeParams(int w, int h) => new MarginLayoutParams(w, h);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public int BottomMargin { get; set; }
            /// <summary>
            /// Keeps only the bottom margin, where Android stores all four.
            /// </summary>
            public void SetMargins(int l, int t, int r, int b) { BottomMargin = b; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly string[] shortNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        readonly Context context;
        public LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var v = Build(Res.Xml(resource).Root, root);
            if (!attachToRoot || root == null) return v;
            root.AddView(v);
            return root;
        }

        View Build(XElement e, ViewGroup parent)
        {
            var a = new AttributeSet(e);
            if (e.Name.LocalName == "include")
            {
                var inc = Build(Res.Xml(Res.Ref(e.Attribute("layout")?.Value)).Root, parent);
                if (a["id"] != null) inc.Id = Res.Ref(a["id"]);
                if (a["visibility"] != null) inc.Visibility = a["visibility"] == "gone" ? ViewStates.Gone : a["visibility"] == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                return inc;
            }
            var type = ViewType(e.Name.LocalName == "view" ? e.Attribute("class")?.Value : e.Name.LocalName);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var v = (View)(ctor != null ? ctor.Invoke(new object[] { context, a }) : Activator.CreateInstance(type, context));
            v.Init(a);
            v.LayoutParameters = (parent?.MakeParams(-1, -2) ?? new ViewGroup.MarginLayoutParams(-1, -2));
            v.LayoutParameters.Width = Size(a["layout_width"]);
            v.LayoutParameters.Height = Size(a["layout_height"]);
            if (v is ViewGroup g)
                foreach (var c in e.Elements()) if (c.Name.LocalName != "requestFocus") g.AddView(Build(c, g));
            return v;
        }

        static int Size(string s) => s switch
        {
            "match_parent" or "fill_parent" or null => -1,
            "wrap_content" => -2,
            _ => int.TryParse(new string(s.TakeWhile(char.IsDigit).ToArray()), out var n) ? n : -2
        };

        /// <summary>"Button" → Android.Widget.Button; "android.support.v7.widget.Toolbar" → Android.Support.V7.Widget.Toolbar; app classes by full name.</summary>
        internal static Type ViewType(string name)
        {
            var own = typeof(View).Assembly;
            if (!name.Contains('.'))
                return shortNamespaces.Select(n => own.GetType(n + name)).FirstOrDefault(t => t != null)
                    ?? throw new InflateException("unknown view " + name);
            var cap = string.Join(".", name.Split('.').Select(p => char.ToUpper(p[0]) + p.Substring(1)));
            return own.GetType(cap) ?? own.GetType(name) ?? Device.App?.GetType(name) ?? Device.App?.GetType(cap)
                ?? throw new InflateException("unknown view " + name);
        }
    }

    public class InflateException : System.Exception { public InflateException(string m) : base(m) { } }

    public interface IMenu
    {
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        void Clear();
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        View ActionView { get; }
        bool IsVisible { get; }
        bool IsChecked { get; }
        bool IsEnabled { get; }
        IMenuItem SetVisible(bool v);
        IMenuItem SetChecked(bool v);
        IMenuItem SetEnabled(bool v);
        IMenuItem SetTitle(string t);
        IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener l);
        bool ExpandActionView();
        bool CollapseActionView();
    }

    public interface IMenuItemOnActionExpandListener
    {
        bool OnMenuItemActionCollapse(IMenuItem item);
        bool OnMenuItemActionExpand(IMenuItem item);
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        /// <summary>
        /// Group and order are ignored, so items stay in the order they are added, where Android
        /// sorts them by order.
        /// </summary>
        public IMenuItem Add(int g, int id, int order, string title) { var i = new MenuItem { ItemId = id, TitleFormatted = title }; Items.Add(i); return i; }
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public void Clear() => Items.Clear();
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        IMenuItemOnActionExpandListener expand;
        public int ItemId { get; internal set; }
        public string TitleFormatted { get; internal set; }
        public View ActionView { get; internal set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsEnabled { get; private set; } = true;
        internal bool Expanded;
        public IMenuItem SetVisible(bool v) { IsVisible = v; return this; }
        public IMenuItem SetChecked(bool v) { IsChecked = v; return this; }
        public IMenuItem SetEnabled(bool v) { IsEnabled = v; return this; }
        public IMenuItem SetTitle(string t) { TitleFormatted = t; return this; }
        public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener l) { expand = l; return this; }
        public bool ExpandActionView() { if (!Expanded && expand?.OnMenuItemActionExpand(this) != false) Expanded = true; return Expanded; }
        public bool CollapseActionView() { if (Expanded && expand?.OnMenuItemActionCollapse(this) != false) Expanded = false; return !Expanded; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;
        public MenuInflater(Context context) { this.context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var e in Res.Xml(menuRes).Root.Descendants().Where(e => e.Name.LocalName == "item"))
            {
                var a = new AttributeSet(e);
                var item = (MenuItem)menu.Add(0, Res.Ref(a["id"]), 0, Res.Text(a["title"]));
                item.SetVisible(a["visible"] != "false").SetChecked(a["checked"] == "true").SetEnabled(a["enabled"] != "false");
                if (a["actionViewClass"] != null)
                    item.ActionView = (View)Activator.CreateInstance(LayoutInflater.ViewType(a["actionViewClass"]), context, null);
            }
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    /// <summary>The attributes of one layout XML element, by local name.</summary>
    internal sealed class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly XElement e;
        internal AttributeSet(XElement e) { this.e = e; }
        internal string this[string name] => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public class TypedValue : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Px ? value : value * (unit == ComplexUnitType.Sp ? metrics.ScaledDensity : metrics.Density);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed sizes and densities, where Android reports the real screen.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float ScaledDensity { get; set; } = 2.625f;
        public float Density { get; set; } = 2.625f;
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        internal string Name;
        /// <summary>
        /// Empty here, and ScaleAnimation's constructors ignore all their arguments, so no
        /// animation changes a view.
        /// </summary>
        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }
    }

    public class Transformation : Java.Lang.Object { }
    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, float pivotX, float pivotY) { }
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            // Returns a bare Animation holding only the resource's name, where Android parses the
            // XML into the animation it describes.
            Res.Xml(id);
            return new Animation { Name = Res.Name(id) };
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Implicit = 1, Forced = 2 }
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Both methods do nothing and return true, where Android hides or shows the soft keyboard.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder token, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
    }
}

namespace Java.Lang
{
    public class IllegalStateException : System.Exception { public IllegalStateException(string m) : base(m) { } }
}
