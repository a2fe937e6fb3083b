/*
 * Applies two extra CustomEntry settings to the native Android text field: a placeholder (hint)
 * colour, and for BorderStyle.None, removal of the border by dropping the field's background. Both
 * are applied when the element is attached. Afterwards only placeholder colour changes are
 * followed, so BorderStyle is read once per attached element.
 */
using System.ComponentModel;
using Android.Content;
using FWmobile.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomEntry), typeof(FWmobile.Droid.CustomRenderers.CustomEntryRenderer))]

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                return;
            }

            var customEntry = Element as CustomEntry;
            if (customEntry != null)
            {
                SetPlaceholderColor(customEntry);
                SetBorder(customEntry);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control == null)
            {
                return;
            }

            if (e.PropertyName == Xamarin.Forms.Entry.PlaceholderColorProperty.PropertyName)
            {
                var customEntry = Element as CustomEntry;
                if (customEntry != null)
                {
                    SetPlaceholderColor(customEntry);
                }
            }
        }

        private void SetPlaceholderColor(CustomEntry entry)
        {
            // Color.Default leaves whatever hint colour the native field already has, so only an
            // explicit colour is converted and set.
            if (entry.PlaceholderColor != Xamarin.Forms.Color.Default)
            {
                Control.SetHintTextColor(entry.PlaceholderColor.ToAndroid());
            }
        }
        private void SetBorder(CustomEntry entry)
        {
            // The background is set to null only on API levels above 15; on older levels the
            // border stays.
            if (entry.BorderStyle == BorderStyle.None && Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.IceCreamSandwichMr1)
            {
                Control.Background = null;
            }
        }
    }
}
