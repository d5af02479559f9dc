// Stand-in for the Android platform (cannot run here): widgets keep text, images and state;
// toasts and notices appear on the phone's screen as text. No drawing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        public TextView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>Setting the text puts the caret at the start and raises TextChanged, as a phone does for every change.</summary>
        public string Text
        {
            get => text;
            set
            {
                var before = text.Length;
                text = value ?? "";
                Caret = 0;
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before, text.Length));
            }
        }

        internal int Caret;

        /// <summary>What a key does: the character goes in at the caret, which moves past it unless a
        /// TextChanged handler sets the text again.</summary>
        internal void TypeKey(char c)
        {
            int at = Math.Min(Caret, text.Length);
            var typed = text.Insert(at, c.ToString());
            Text = typed;
            if (text == typed) Caret = at + 1;
        }

        public Java.Lang.ICharSequence TextFormatted { get => new SpannedString(Text); set => Text = value?.ToString(); }
        /// <summary>
        /// Colour, caps and typeface calls are ignored here and nothing changes, unlike Android,
        /// where they change how the text is drawn.
        /// </summary>
        public void SetTextColor(Color c) { }
        public void SetAllCaps(bool caps) { }
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }

        /// <summary>What the keyboard's action key (Done, Send...) does: raises EditorAction.</summary>
        internal void PressEditorAction() => EditorAction?.Invoke(this, new EditorActionEventArgs());

        internal override void Init(AttributeSet a)
        {
            base.Init(a);
            Text = Res.Text(a["text"]);
        }

        public class EditorActionEventArgs : EventArgs
        {
            internal EditorActionEventArgs() { }
            public bool Handled { get; set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        /// <summary>
        /// Any index is kept here, even one beyond the text, unlike Android, which throws
        /// IndexOutOfBoundsException.
        /// </summary>
        public void SetSelection(int index) => Caret = index;
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        internal int ImageResource;
        public void SetImageResource(int resId) { ImageResource = resId; Bitmap = null; }
        /// <summary>The bitmap shown, for the phone's screen.</summary>
        internal Bitmap Bitmap;
        public void SetImageBitmap(Bitmap bm) { Bitmap = bm; ImageResource = 0; }
        internal override void Init(AttributeSet a) { base.Init(a); ImageResource = Res.Ref(a["src"]); }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public bool Indeterminate { get; set; }
        public int Progress { get; set; }
        public Content.Res.ColorStateList ProgressTintList { get; set; }
        internal override void Init(AttributeSet a)
        {
            base.Init(a);
            Indeterminate = a["indeterminate"] == "true" || a["style"]?.Contains("Horizontal") != true;
            int.TryParse(a["progress"], out var p);
            Progress = p;
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        internal override ViewGroup.LayoutParams MakeParams(int w, int h) => new LayoutParams(w, h);
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int w, int h) : base(w, h) { } }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        internal override ViewGroup.LayoutParams MakeParams(int w, int h) => new LayoutParams(w, h);
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int w, int h) : base(w, h) { } }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        internal override ViewGroup.LayoutParams MakeParams(int w, int h) => new LayoutParams(w, h);
        public new class LayoutParams : MarginLayoutParams { public LayoutParams(int w, int h) : base(w, h) { } }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        /// <summary>
        /// Scrolls nothing here, unlike Android, which moves the content by the given offsets.
        /// </summary>
        public void SmoothScrollBy(int dx, int dy) { }
    }

    /// <summary>The picker's time, which the phone sets.</summary>
    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public int Hour { get; set; }
        public int Minute { get; set; }
    }

    /// <summary>The picker's date (zero-based month), which the phone sets.</summary>
    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public int Year { get; set; }
        public int Month { get; set; }
        public int DayOfMonth { get; set; }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    /// <summary>A list that shows every row its adapter's GetView makes; a tap on a row raises ItemClick.</summary>
    public class ListView : AdapterView
    {
        BaseAdapter adapter;
        public ListView(Context context, IAttributeSet attrs = null) : base(context, attrs) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                RemoveAllViews();
                // Every row is built at once with a null convertView, unlike Android, which builds
                // only visible rows and hands recycled views back to GetView.
                for (int i = 0; adapter != null && i < adapter.Count; i++)
                {
                    int position = i;
                    var row = adapter.GetView(i, null, this);
                    row.Click += (s, e) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
                    AddView(row);
                }
            }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        readonly ToastLength length;
        Toast(string text, ToastLength length) { this.text = text; this.length = length; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);
        public void Show() { Device.Show(new Notice("toast: " + text, length == ToastLength.Short ? 2000 : 3500)); }
    }

    /// <summary>A line of text on the screen for a while: a toast, or an intent no activity handles.</summary>
    internal sealed class Notice : IOverlay
    {
        readonly string text;
        readonly long until;
        internal Notice(string text, long ms) { this.text = text; until = Environment.TickCount64 + ms; }
        public string Describe() => text;
        public List<(string, Action)> Buttons => new List<(string, Action)>();
        public View Content => null;
        public bool Alive => Environment.TickCount64 < until;
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence { }

    public class SpannedString : Java.Lang.Object, ISpanned
    {
        readonly string text;
        public SpannedString(string text) { this.text = text ?? ""; }
        public override string ToString() => text;
    }

    public enum FromHtmlOptions { ModeLegacy = 0 }

    public static class Html
    {
        /// <summary>The text without its tags; line breaks for br and p, entities decoded.</summary>
        public static ISpanned FromHtml(string html) => FromHtml(html, FromHtmlOptions.ModeLegacy);
        /// <summary>
        /// Only plain text comes back here, unlike Android, which keeps spans such as bold and
        /// links from the tags.
        /// </summary>
        public static ISpanned FromHtml(string html, FromHtmlOptions flags)
        {
            var s = System.Text.RegularExpressions.Regex.Replace(html ?? "", @"<\s*(br|/p)\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            s = System.Text.RegularExpressions.Regex.Replace(s, "<[^>]*>", "");
            return new SpannedString(System.Net.WebUtility.HtmlDecode(s).Trim());
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The before and after counts are dropped here, unlike Xamarin.Android, which exposes them
        /// as BeforeCount and AfterCount.
        /// </summary>
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;
        public Color(int r, int g, int b, int a = 255) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public static Color Black => new Color(0, 0, 0);
        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Rgb(int r, int g, int b) => new Color(r, g, b);
        internal int ToArgb() => A << 24 | R << 16 | G << 8 | B;

        /// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string s)
        {
            // Only hex digits are read here, and every length but nine counts as opaque, unlike
            // Android, which also takes some colour names and throws on other lengths.
            var v = Convert.ToUInt32(s.TrimStart('#'), 16);
            return new Color((int)(v >> 16 & 255), (int)(v >> 8 & 255), (int)(v & 255), s.Length == 9 ? (int)(v >> 24) : 255);
        }
        public override string ToString() => "#" + ToArgb().ToString("X8");
    }
}

namespace Android.Graphics
{
    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2 }

    public class Typeface : Java.Lang.Object
    {
        /// <summary>
        /// The family and style are ignored here, unlike Android, which picks the matching font.
        /// </summary>
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface();
    }

    /// <summary>An image's size only: no pixels are kept.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public void Recycle() { }
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);
    }

    public static class BitmapFactory
    {
        /// <summary>The app's drawables are placeholders: a 1x1 image.</summary>
        public static Bitmap DecodeResource(Content.Res.Resources res, int id) => new Bitmap(1, 1);

        /// <summary>Reads the width and height of PNG or JPEG bytes; null when they are neither.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            // Only PNG and JPEG sizes are read here, unlike Android, which also decodes other
            // formats such as GIF, WebP and BMP and keeps their pixels.
            var d = new ArraySegment<byte>(data, offset, length);
            int Be(int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = v << 8 | d[i + k]; return v; }
            if (d.Count >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') return new Bitmap(Be(16, 4), Be(20, 4));
            if (d.Count < 4 || d[0] != 0xFF || d[1] != 0xD8) return null;
            for (int i = 2; i + 9 < d.Count && d[i] == 0xFF;)
            {
                int marker = d[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) return new Bitmap(Be(i + 7, 2), Be(i + 5, 2));
                i += 2 + Be(i + 2, 2);
            }
            return null;
        }
    }

    /// <summary>Draws nothing.</summary>
    public class Canvas : Java.Lang.Object
    {
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
    }

    public class PathEffect : Java.Lang.Object { }
    public class DashPathEffect : PathEffect { public DashPathEffect(float[] intervals, float phase) { } }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Fill, Stroke, FillAndStroke }
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        /// <summary>
        /// The style is ignored here, unlike Android, where it decides between fill and outline.
        /// </summary>
        public void SetStyle(Style style) { }
        public PathEffect SetPathEffect(PathEffect effect) => effect;
        public void SetARGB(int a, int r, int g, int b) => Color = new Color(r, g, b, a);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public class ShapeDrawable : Drawable
    {
        /// <summary>
        /// The shape is ignored here, unlike Android, where it sets the outline that is drawn.
        /// </summary>
        public ShapeDrawable(Shapes.Shape s) { }
        public Paint Paint { get; } = new Paint();
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public class Shape : Java.Lang.Object { }
    public class RectShape : Shape { }
}
