/*
 * Adds an attached DisplayBorder property, true by default, to any bindable object. When it
 * changes on a View, false adds a RoutingEffect resolved under the name FWmobile.BorderEffect and
 * true removes it again.
 */
using System.Linq;
using Xamarin.Forms;

namespace FWmobile.Effects
{
    /// <summary>
    /// DisplayBorder: false adds the platform's FWmobile.BorderEffect, which hides the border.
    /// </summary>
    public static class BorderEffectExtensions
    {
        public static readonly BindableProperty DisplayBorderProperty = BindableProperty.CreateAttached("DisplayBorder", typeof(bool), typeof(BorderEffectExtensions), true, propertyChanged: OnDisplayBorderChanged);

        public static bool GetDisplayBorder(BindableObject view) => (bool)view.GetValue(DisplayBorderProperty);

        public static void SetDisplayBorder(BindableObject view, bool value) => view.SetValue(DisplayBorderProperty, value);

        /// <summary>
        /// Runs only on a change, so a view that keeps the default true never gets the effect;
        /// bindables that are not Views are ignored.
        /// </summary>
        private static void OnDisplayBorderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is View view)
            {
                // Looking up an existing effect first keeps at most one BorderEffect on a view,
                // however often false is set.
                var effect = view.Effects.FirstOrDefault(e => e is BorderEffect);
                if (!(bool)newValue && effect == null)
                {
                    view.Effects.Add(new BorderEffect());
                }
                else if ((bool)newValue && effect != null)
                {
                    view.Effects.Remove(effect);
                }
            }
        }

        private class BorderEffect : RoutingEffect
        {
            public BorderEffect() : base("FWmobile.BorderEffect")
            {
            }
        }
    }
}
