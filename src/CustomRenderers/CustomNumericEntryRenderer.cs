/*
 * Gives a CustomNumericEntry a numeric keyboard with a decimal key while keeping text entry.
 * Setting InputType to text first installs a text key listener, and SetRawInputType then changes
 * only the keyboard requested, not which characters are accepted.
 */
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(FWmobile.Controls.CustomNumericEntry), typeof(FWmobile.Droid.CustomRenderers.CustomNumericEntryRenderer))]

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomNumericEntryRenderer : CustomEntryRenderer
    {
        public CustomNumericEntryRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null) return;

            Control.InputType = InputTypes.ClassText;
            Control.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
        }
    }
}
