using System;
using Xamarin.Forms;

namespace FWmobile.Controls
{
    public enum BorderStyle
    {
        Default,
        None,
    }

    /// <summary>
    /// Entry whose border can be hidden.
    /// </summary>
    public class CustomEntry : Entry
    {
        public BorderStyle BorderStyle { get; set; }
    }

    /// <summary>
    /// Entry for whole numbers.
    /// </summary>
    public class CustomNumberEntry : CustomEntry
    {
    }

    /// <summary>
    /// Entry for decimal numbers.
    /// </summary>
    public class CustomNumericEntry : CustomEntry
    {
    }

    /// <summary>
    /// Date picker whose date may be empty; NullText is shown then.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(CustomDatePicker));
        public static readonly BindableProperty NullTextProperty = BindableProperty.Create(nameof(NullText), typeof(string), typeof(CustomDatePicker));

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }

        public string NullText
        {
            get => (string)GetValue(NullTextProperty);
            set => SetValue(NullTextProperty, value);
        }

        public bool DisplayBorder { get; set; } = true;
    }

    /// <summary>
    /// Time picker whose time may be empty.
    /// </summary>
    public class CustomTimePicker : View
    {
        public static readonly BindableProperty NullableTimeProperty = BindableProperty.Create(nameof(NullableTime), typeof(TimeSpan?), typeof(CustomTimePicker));

        public TimeSpan? NullableTime
        {
            get => (TimeSpan?)GetValue(NullableTimeProperty);
            set => SetValue(NullableTimeProperty, value);
        }

        public string Format { get; set; } = "HH:mm";
        public bool DisplayBorder { get; set; } = true;
    }

    /// <summary>
    /// Switch whose track takes one colour when on and another when off.
    /// </summary>
    public class CustomSwitch : Switch
    {
        public Color SwitchOnColor { get; set; } = Color.Default;
        public Color SwitchOffColor { get; set; } = Color.Default;
    }

    public class CustomTableView : TableView
    {
    }
}
