// Stands in for the Android platform (Android.Views, Android.Widget, Android.Text of Mono.Android),
// written from the app's calls: views with click, focus and layout events, text fields whose
// LineCount follows their text, the date picker behind the date dialog, and the window's soft input
// mode.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.StandIn;

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        AdjustUnspecified = 0,
        AdjustResize = 0x10,
        AdjustPan = 0x20,
        AdjustNothing = 0x30,
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Activity activity) { }

        public SoftInput SoftInputMode { get; private set; }

        /// <summary>The focused view in this window.</summary>
        public View CurrentFocus { get; internal set; }

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    }

    public class View : Java.Lang.Object
    {
        Window detachedWindow;

        public View(Context context) { Context = context; }

        public Context Context { get; }

        public Resources Resources => Context?.Resources;

        public Drawable Background { get; set; }

        public bool Focusable { get; set; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Enabled { get; set; } = true;
        public bool HapticFeedbackEnabled { get; set; } = true;
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public Java.Lang.Object Tag { get; set; }

        public bool IsFocused { get; private set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        /// <summary>Runs the click handlers, as a tap does; false if there are none.</summary>
        public bool PerformClick()
        {
            var handlers = Click;
            if (handlers == null)
                return false;
            handlers(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Runs the long-click handlers, as a long press does; true if one handled it.</summary>
        public bool PerformLongClick()
        {
            var handlers = LongClick;
            if (handlers == null)
                return false;
            var args = new LongClickEventArgs(true);
            handlers(this, args);
            return args.Handled;
        }

        /// <summary>
        /// Visibility and touch mode are not checked here, so any enabled, focusable view takes
        /// focus. Android also refuses a hidden view and, in touch mode, a view that is not
        /// focusable in touch mode.
        /// </summary>
        public bool RequestFocus()
        {
            if (!Focusable || !Enabled)
                return false;
            if (IsFocused)
                return true;
            var window = OwnWindow();
            window.CurrentFocus?.ClearFocus();
            window.CurrentFocus = this;
            IsFocused = true;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (!IsFocused)
                return;
            var window = OwnWindow();
            if (window.CurrentFocus == this)
                window.CurrentFocus = null;
            IsFocused = false;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        /// <summary>Places the view; layout-change listeners hear of every pass.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            var args = new LayoutChangeEventArgs(l, t, r, b, Left, Top, Right, Bottom);
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            OnLayout(Left != args.OldLeft || Top != args.OldTop || Right != args.OldRight || Bottom != args.OldBottom, l, t, r, b);
            LayoutChange?.Invoke(this, args);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        Window OwnWindow() => (Context as Activity)?.Window ?? (detachedWindow ??= new Window(null));

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                Left = left; Top = top; Right = right; Bottom = bottom;
                OldLeft = oldLeft; OldTop = oldTop; OldRight = oldRight; OldBottom = oldBottom;
            }

            public int Left { get; }
            public int Top { get; }
            public int Right { get; }
            public int Bottom { get; }
            public int OldLeft { get; }
            public int OldTop { get; }
            public int OldRight { get; }
            public int OldBottom { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => text;
            set
            {
                var old = text;
                text = value ?? "";
                // Change events fire only when the new text differs from the old. Android's
                // setText notifies its text watchers even when the same text is set again.
                if (old != text)
                    TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text, 0, old.Length, text.Length));
            }
        }

        public string Hint { get; set; }
        public Color CurrentTextColor { get; private set; } = new Color(0, 0, 0, 0xDE);
        public Color CurrentHintTextColor { get; private set; } = new Color(0, 0, 0, 0x61);
        public int MinLines { get; private set; } = 1;
        public int MaxLines { get; private set; } = int.MaxValue;

        /// <summary>Text size in pixels (18sp on the stand-in's 2.625 density).</summary>
        public float TextSize { get; set; } = 18 * 2.625f;

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;

        public void SetLines(int lines)
        {
            MinLines = lines;
            MaxLines = lines;
        }

        public void SetMinLines(int minLines) => MinLines = minLines;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        /// <summary>
        /// Lines the text takes: one per line break, and long lines wrap at the view's width once it
        /// has been laid out (a character is about half the text size wide).
        /// </summary>
        public int LineCount
        {
            get
            {
                // Android reports 0 lines until the view's layout is built, but this stub counts
                // one line per line break from the start, and empty text counts as one line.
                // Example: at width 472 and the default 47.25 px text size, a character is 23.625
                // px wide, so 19 fit on a line and a 40-character line counts as 3.
                int perLine = Width <= 0 ? int.MaxValue : Math.Max(1, (int)(Width / (TextSize * 0.5f)));
                return text.Split('\n').Sum(line => line.Length == 0 ? 1 : (int)((line.Length + (long)perLine - 1) / perLine));
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            Clickable = true;
        }
    }

    public class ListView : View
    {
        public ListView(Context context) : base(context) { }
    }

    /// <summary>The date picker inside DatePickerDialog; dates outside MinDate..MaxDate (ms since
    /// the epoch, UTC) are pulled back into range, as the widget does.</summary>
    public class DatePicker : View
    {
        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        long minDate = ToMillis(new DateTime(1900, 1, 1));
        long maxDate = ToMillis(new DateTime(2100, 12, 31));
        DateTime date = DateTime.Today;

        public DatePicker(Context context) : base(context) { }

        public int Year => date.Year;
        /// <summary>0-based.</summary>
        public int Month => date.Month - 1;
        public int DayOfMonth => date.Day;

        public long MinDate
        {
            get => minDate;
            set { minDate = value; Clamp(); }
        }

        public long MaxDate
        {
            get => maxDate;
            set { maxDate = value; Clamp(); }
        }

        public DateTime DateTime
        {
            get => date;
            set => UpdateDate(value.Year, value.Month - 1, value.Day);
        }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            date = new DateTime(year, month + 1, dayOfMonth, 0, 0, 0, DateTimeKind.Local);
            Clamp();
        }

        void Clamp()
        {
            long ms = ToMillis(date);
            if (ms < minDate)
                date = FromMillis(minDate);
            else if (ms > maxDate)
                date = FromMillis(maxDate);
        }

        static long ToMillis(DateTime local) => (long)(DateTime.SpecifyKind(local, DateTimeKind.Local).ToUniversalTime() - epoch).TotalMilliseconds;

        static DateTime FromMillis(long ms) => epoch.AddMilliseconds(ms).ToLocalTime().Date;
    }
}

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public string Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    /// <summary>Text with style spans; the stand-in keeps the characters only.</summary>
    public class SpannableString : Java.Lang.Object
    {
        readonly string text;

        public SpannableString(string text) { this.text = text ?? ""; }

        public override string ToString() => text;
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
    }
}
