/*
 * Colors a CustomSwitch's track by state: SwitchOnColor while checked and SwitchOffColor
 * otherwise. The color is set once when the element is attached and again on every toggle, which
 * also writes the new state back to IsToggled. DstOver draws the color behind the track's own
 * pixels.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using FWmobile.Controls;
using FWmobile.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomSwitch), typeof(FWmobile.Droid.CustomRenderers.CustomSwitchRenderer))]

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomSwitchRenderer : SwitchRenderer
    {

        private CustomSwitch view;
    
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Switch> e)
        {
	        base.OnElementChanged(e);

	        // Only the first attachment sets up the colors and the toggle handler; a renderer
	        // moved to a new element skips both.
	        if (e.OldElement != null || e.NewElement == null)
	        {
		        return;
	        }

	        view = (CustomSwitch)Element;

	        // Below Jelly Bean, or without a native control, the track stays uncolored.
	        if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBean || Control == null)
	        {
		        return;
	        }

	        if (Control.Checked)
	        {
		        Control.TrackDrawable.SetColorFilter(view.SwitchOnColor.ToAndroid(), PorterDuff.Mode.DstOver);
	        }
            else
	        {
                Control.TrackDrawable.SetColorFilter(view.SwitchOffColor.ToAndroid(), PorterDuff.Mode.DstOver);
	        }
	       

	        Control.CheckedChange += OnCheckedChange;
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
	        if (Control.Checked)
	        {
	        	Control.TrackDrawable.SetColorFilter(view.SwitchOnColor.ToAndroid(), PorterDuff.Mode.DstOver);
	        }
            else
	        {
		        Control.TrackDrawable.SetColorFilter(view.SwitchOffColor.ToAndroid(), PorterDuff.Mode.DstOver);
	        }
            

	        // Writing IsToggled keeps the form switch in step with the native one.
	        Element.IsToggled = Control.Checked;
        }

        protected override void Dispose(bool disposing)
        {
	        Control.CheckedChange -= OnCheckedChange;
	        base.Dispose(disposing);
        }
    }
}
