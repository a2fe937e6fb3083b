/*
 * Shows a CustomDatePicker's optional date in the native Android date field. When NullableDate has
 * a value, the field shows it formatted with the element's Format; otherwise it shows NullText, or
 * an empty string when that is null. The text is applied when an element is attached and again
 * whenever either of those two properties changes. Attaching can also remove the field's
 * background to hide its border.
 */
using Android.Content;
using FWmobile.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomDatePicker), typeof(FWmobile.Droid.CustomRenderers.CustomDatePickerRenderer))]

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        public CustomDatePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
        {
            base.OnElementChanged(e);
            // Nothing is written until the base call has provided a native control.
            if (Control == null)
            {
                return;
            }

            var customDatePicker = e.NewElement as CustomDatePicker;
            if (customDatePicker != null)
            {
                SetValue(customDatePicker);
                // Setting the background to null removes the drawable that draws the border. This
                // only happens above API 15 (IceCreamSandwichMr1); when DisplayBorder is true,
                // nothing is changed.
                if (!customDatePicker.DisplayBorder && Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.IceCreamSandwichMr1)
                {
                    Control.Background = null;
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null)
            {
                return;
            }

            var customDatePicker = Element as CustomDatePicker;
            if (customDatePicker != null)
            {
                if (e.PropertyName == CustomDatePicker.NullableDateProperty.PropertyName ||
                    e.PropertyName == CustomDatePicker.NullTextProperty.PropertyName)
                {
                    SetValue(customDatePicker);
                }
            }
        }

        private void SetValue(CustomDatePicker customDatePicker)
        {
            if (customDatePicker.NullableDate != null)
            {
                Control.Text = customDatePicker.NullableDate.Value.ToString(customDatePicker.Format);
            }
            else
            {
                Control.Text = customDatePicker.NullText ?? string.Empty;
            }
        }
    }
}
