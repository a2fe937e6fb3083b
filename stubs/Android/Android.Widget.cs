// Stand-in for the Android views and widgets that the renderers create: they keep the state a person would see.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View()
        {
        }

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Drawable Background { get; set; } = new Drawable();
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; } = true;
        public bool Clickable { get; set; }
        /// <summary>
        /// Only ClearFocus writes this, so it is always false, unlike Android where a view gains
        /// focus.
        /// </summary>
        public bool Focused { get; private set; }

        public event EventHandler Click;

        /// <summary>The user taps the view.</summary>
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        public void ClearFocus() => Focused = false;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        ClassNumber = 0x2,
        NumberFlagDecimal = 0x2000,
    }

    public interface IKeyListener
    {
        bool Accepts(char c);
    }
}

namespace Android.Text.Method
{
    /// <summary>Accepts digits, and a sign or a decimal point where asked.</summary>
    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        private bool _sign;
        private bool _decimal;

        public static DigitsKeyListener GetInstance(bool sign, bool @decimal) => new DigitsKeyListener { _sign = sign, _decimal = @decimal };

        public bool Accepts(char c) => char.IsDigit(c) || (_sign && c == '-') || (_decimal && c == '.');
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        private string _text = string.Empty;

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        public Graphics.Color? HintTextColor { get; private set; }
        public Graphics.Color? TextColor { get; private set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public InputTypes RawInputType { get; private set; }
        public IKeyListener KeyListener { get; set; }
        public bool SingleLine { get; private set; }

        public void SetHintTextColor(Graphics.Color color) => HintTextColor = color;

        public void SetTextColor(Graphics.Color color) => TextColor = color;

        public void SetRawInputType(InputTypes type) => RawInputType = type;

        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;

        /// <summary>The user types: the key listener drops the characters it does not accept.</summary>
        public void Type(string text)
        {
            foreach (var c in text)
            {
                // With no key listener set, every character is accepted.
                if (KeyListener?.Accepts(c) != false)
                {
                    Text += c;
                }
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : Views.View
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Drawable TrackDrawable { get; } = new Drawable();
    }

    public class ListView : Views.ViewGroup
    {
        public ListView(Context context) : base(context)
        {
        }

        public object Adapter { get; set; }
    }

    public class TimePicker : Views.View
    {
    }
}
