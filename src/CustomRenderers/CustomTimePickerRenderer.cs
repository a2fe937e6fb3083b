/*
 * Renders a CustomTimePicker's nullable time as a read-only text field that opens a 24-hour
 * TimePickerDialog on tap. A picked time is written to NullableTime and shown as hh:mm. On attach,
 * the element's time is shown with its Format, and an empty NullableTime shows empty text.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.Res;
using Android.Widget;
using FWmobile.Controls;
using Plugin.CurrentActivity;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;
using FWmobile.Helper;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomTimePicker), typeof(FWmobile.Droid.CustomRenderers.CustomTimePickerRenderer))]

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomTimePickerRenderer : Xamarin.Forms.Platform.Android.ViewRenderer<CustomTimePicker, EditText>, TimePickerDialog.IOnTimeSetListener
    {
        private TimePickerDialog _dialog;

        public CustomTimePickerRenderer(Context context) : base(context)
        {
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // Picking hour 9 and minute 5 stores 09:05:00 and shows "09:05"; this text does not
            // use Element.Format.
            var time = new TimeSpan(hourOfDay, minute, 0);
            Element.SetValue(CustomTimePicker.NullableTimeProperty, time);
            Control.Text = time.ToString("hh\\:mm");
            Control.ClearFocus();
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<CustomTimePicker> e)
        {
            base.OnElementChanged(e);

            // The native field is created only on the first attachment and reused afterwards.
            if (e.OldElement == null)
            {
                // The field is not focusable, so no soft keyboard opens; clicks open the dialog
                // instead.
                var editText = new EditText(Context) { Focusable = false, Clickable = true };
                if (!Element.DisplayBorder && Build.VERSION.SdkInt > BuildVersionCodes.IceCreamSandwichMr1)
                {
                    // Removing the background drops the field's underline when DisplayBorder is
                    // false, on API levels above 15.
                    editText.Background = null;
                }
                editText.Click += editText_Click;
                SetNativeControl(editText);
                // to prevent black text on black background in dark theme
                editText.SetTextColor(ColorExtensions.ToAndroid(FWmobile.Helper.PlatformHelper.GetColorByTheme(FwStyles.LightTextColor, FwStyles.DarkTextColor)));
            }

            SetTime(e.NewElement.NullableTime);
        }

        private void editText_Click(object sender, System.EventArgs e)
        {
            ShowTimePicker();
        }

        private void SetTime(TimeSpan? time)
        {
            EditText textField = Control;

            if (time.HasValue)
            {
                // Adding the time to today's midnight gives a DateTime that Format can format,
                // e.g. 14:30 with "HH:mm" gives "14:30".
                DateTime t = DateTime.Today;
                t = t.Add(time.Value);
                string formattedTime = t.ToString(Element.Format);
                textField.Text = formattedTime;
            }
            else
            {
                textField.Text = string.Empty;
            }
        }

        private void ShowTimePicker()
        {
            if (_dialog == null)
            {
                var hour = Element.NullableTime.HasValue ? Element.NullableTime.Value.Hours : DateTime.Now.Hour;
                var minute = Element.NullableTime.HasValue ? Element.NullableTime.Value.Minutes : DateTime.Now.Minute;
                // Built once from the element's time, or the current time when none is set; later
                // taps reopen this same dialog. The true requests a 24-hour view.
                _dialog = new TimePickerDialog(CrossCurrentActivity.Current.Activity, this, hour, minute, true);
            }

            _dialog.Show();
        }
    }
}
