/*
 * Registered for every Picker: keeps the selected text on one line and shows a fixed placeholder
 * for an empty picker while disabling it. Changes to the element's ItemsSource or IsEnabled re-run
 * Update, so the empty state wins over IsEnabled. The subscription moves with the element and is
 * dropped on dispose.
 */
using System.Linq;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Picker), typeof(FWmobile.Droid.CustomRenderers.CustomPickerRenderer))]

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
                return;

            // to prevent wrapping items to multiple lines
            Control.SetSingleLine(true);

            // The handler leaves the old element so that element no longer updates this control.
            if (e.OldElement != null)
                e.OldElement.PropertyChanged -= PropertyChanged;

            if (e.NewElement != null)
            {
                Update();
                e.NewElement.PropertyChanged += PropertyChanged;
            }
        }

        /// <summary>
        /// The element may outlive this renderer, so it stops driving the control here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
                Element.PropertyChanged -= PropertyChanged;

            base.Dispose(disposing);
        }

        private void PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Either change can switch the picker between empty and filled or enabled and
            // disabled, so both go through Update.
            switch (e.PropertyName)
            {
                case nameof(Picker.ItemsSource):
                    Update();
                    break;
                case nameof(Picker.IsEnabled):
                    Update();
                    break;
            }
        }

        private void Update()
        {
            // With neither an ItemsSource nor any items, the picker shows the placeholder and
            // stays disabled even when IsEnabled is true.
            if (Element.ItemsSource == null && Element.Items.Count == 0)
            {
                if (!Element.Items.Any(i => !string.IsNullOrEmpty(i)))
                {
                    Control.Text = "Keine Daten";
                    Control.Enabled = false;
                    return;
                }
            }
            // Once items exist, the control follows IsEnabled again.
            Control.Enabled = Element.IsEnabled;
        }
    }
}
