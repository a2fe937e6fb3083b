/*
 * Hides the border of a view whose native control is an EditText, through the effect addressed as
 * FWmobile.BorderEffect (resolution group plus export name). When the element's attached
 * DisplayBorder value is false, the background is removed on API levels above 15. OnDetached does
 * not restore it.
 */
using Android.Widget;
using FWmobile.Effects;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("FWmobile")]
[assembly: Xamarin.Forms.ExportEffect(typeof(FWmobile.Droid.Effects.BorderEffect), "BorderEffect")]

namespace FWmobile.Droid.Effects
{
    public class BorderEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var androidEditText = Control as EditText;

            if (androidEditText == null)
            {
                return;
            }

            if (!BorderEffectExtensions.GetDisplayBorder(Element) && Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.IceCreamSandwichMr1)
            {
                androidEditText.Background = null;
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
