/*
 * Limits a CustomNumberEntry to whole non-negative numbers. The raw input type asks for the
 * numeric keyboard, and the digits key listener accepts only 0 to 9, with no sign or decimal
 * point, so typing "-1.5" leaves "15".
 */
using Android.Text;
using Android.Text.Method;
using FWmobile.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(FWmobile.Controls.CustomNumberEntry), typeof(FWmobile.Droid.CustomRenderers.CustomNumberEntryRenderer))]

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomNumberEntryRenderer : CustomEntryRenderer
    {
        public CustomNumberEntryRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null) return;

            Control.SetRawInputType(InputTypes.ClassNumber);
            Control.KeyListener = DigitsKeyListener.GetInstance(false, false);
        }
    }
}
