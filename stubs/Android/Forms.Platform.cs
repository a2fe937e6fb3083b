// Stand-in for Xamarin.Forms.Platform.Android and Xamarin.Forms.Maps: platform services on the stand-in device and the
// base renderers, created through Forms' own Registrar.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;
using AContext = Android.Content.Context;
using AView = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(Xamarin.Forms.Platform.Android.EntryRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.DatePicker), typeof(Xamarin.Forms.Platform.Android.DatePickerRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Picker), typeof(Xamarin.Forms.Platform.Android.PickerRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Switch), typeof(Xamarin.Forms.Platform.Android.SwitchRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.TableView), typeof(Xamarin.Forms.Platform.Android.TableViewRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Sets the platform services and registers the renderers, effects and dependencies that the assemblies export.</summary>
        public static void Init(AContext activity, global::Android.OS.Bundle bundle)
        {
            if (!IsInitialized)
            {
                Device.PlatformServices = new AndroidPlatformServices();
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
                IsInitialized = true;
            }
        }

        public class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// Gives an empty dictionary in this stub, unlike Xamarin.Forms on Android, which fills
            /// it with the device styles such as the title and body text styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            private static AndroidDevice Device => AndroidDevice.Current;

            public bool IsInvokeRequired => !Device.IsMainThread;
            public OSAppTheme RequestedTheme => Device.Theme == "dark" ? OSAppTheme.Dark : OSAppTheme.Light;
            public string RuntimePlatform => Xamarin.Forms.Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Device.Post(action);

            /// <summary>
            /// Gives null in this stub, so no ticker drives animations; Xamarin.Forms on Android
            /// returns a working ticker.
            /// </summary>
            public Ticker CreateTicker() => null;

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            /// <summary>
            /// Gives 14 for every named size and ignores the element type and the old-sizes flag,
            /// whereas Xamarin.Forms on Android gives a different size for each NamedSize.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// Throws in this stub, whereas Xamarin.Forms on Android returns the application's
            /// isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => Device.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

            public void StartTimer(TimeSpan interval, Func<bool> callback) => Device.StartTimer(interval, callback);

            public void QuitApplication()
            {
            }

            /// <summary>
            /// Gives an empty size request without measuring anything; Xamarin.Forms on Android
            /// measures the view through its renderer.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((int)(color.A * 255) << 24 | (int)(color.R * 255) << 16 | (int)(color.G * 255) << 8 | (int)(color.B * 255));
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, AView>
    {
    }

    /// <summary>Renders elements the way the platform does: through the Registrar, for the element and its children.</summary>
    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context) ?? new DefaultRenderer(context);
            renderer.SetElement(element);
            Renderers.AddOrUpdate(element, renderer);
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<VisualElement>())
            {
                CreateRendererWithContext(child, context);
            }
            return renderer;
        }

        public static IVisualElementRenderer GetRenderer(VisualElement element) => Renderers.TryGetValue(element, out var renderer) ? renderer : null;

        private class DefaultRenderer : VisualElementRenderer<VisualElement>
        {
            public DefaultRenderer(AContext context) : base(context)
            {
            }
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        /// <summary>Makes the app current, sends it start and renders its main page.</summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            var device = AndroidDevice.Current;
            Xamarin.Forms.Application.Current = application;
            device.Show("app loaded: " + application.GetType().FullName);
            if (application.MainPage is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) => device.Show($"page shown: {e.Page.Title}");
            }
            application.SendStart();
            Platform.CreateRendererWithContext(application.MainPage, this);
        }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        protected virtual AView NativeView => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (TElement)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
            ((IElementController)Element).EffectControlProvider = this;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(NativeView);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
            }
            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected override AView NativeView => Control;

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (Control == null)
            {
                SetNativeControl(new global::Android.Widget.EditText(Context));
            }
            Control.Text = e.NewElement.Text;
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, global::Android.Widget.EditText>
    {
        public DatePickerRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            if (Control == null)
            {
                SetNativeControl(new global::Android.Widget.EditText(Context) { Focusable = false });
            }
            Control.Text = e.NewElement.Date.ToString(e.NewElement.Format);
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            if (Control == null)
            {
                SetNativeControl(new global::Android.Widget.EditText(Context) { Focusable = false });
            }
            Control.Text = e.NewElement.SelectedItem?.ToString();
        }
    }

    public class SwitchRenderer : ViewRenderer<Switch, global::Android.Widget.Switch>
    {
        public SwitchRenderer() : base(null)
        {
        }

        public SwitchRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            if (Control == null)
            {
                SetNativeControl(new global::Android.Widget.Switch(Context));
            }
            Control.Checked = e.NewElement.IsToggled;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Switch.IsToggledProperty.PropertyName)
            {
                Control.Checked = Element.IsToggled;
            }
        }
    }

    public class TableViewModelRenderer : Java.Lang.Object
    {
        /// <summary>
        /// Ignores its arguments and adapts no rows, unlike Xamarin.Forms, whose adapter lists the
        /// table's sections and cells.
        /// </summary>
        public TableViewModelRenderer(AContext context, global::Android.Widget.ListView listView, TableView view)
        {
        }
    }

    public class TableViewRenderer : ViewRenderer<TableView, global::Android.Widget.ListView>
    {
        public TableViewRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            if (Control == null)
            {
                SetNativeControl(new global::Android.Widget.ListView(Context));
            }
            Control.Adapter = GetModelRenderer(Control, e.NewElement);
        }

        protected virtual TableViewModelRenderer GetModelRenderer(global::Android.Widget.ListView listView, TableView view) => new TableViewModelRenderer(Context, listView, view);
    }

    public class FileImageSourceHandler
    {
        /// <summary>Finishes later, as reading and decoding a file does on a device.</summary>
        public async Task<global::Android.Graphics.Bitmap> LoadImageAsync(ImageSource imagesource, AContext context, CancellationToken cancelationToken = default)
        {
            await Task.Yield();
            return imagesource is FileImageSource file ? new global::Android.Graphics.Bitmap(file.File) : null;
        }
    }
}

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => FormattableString.Invariant($"{Latitude},{Longitude}");
    }

    public struct Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    /// <summary>A region of the map: its centre and its size in degrees.</summary>
    public sealed class MapSpan
    {
        private const double MetersPerDegree = 111320;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => Distance.FromMeters(LatitudeDegrees * MetersPerDegree / 2);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Meters / MetersPerDegree;
            return new MapSpan(center, latitudeDegrees, latitudeDegrees / Math.Cos(center.Latitude * Math.PI / 180));
        }
    }

    public class Map : View
    {
    }
}

namespace Xamarin.Forms.Maps.Android
{
    /// <summary>Creates the MapView and hands its map to OnMapReady once the main thread gets to it.</summary>
    public class MapRenderer : Xamarin.Forms.Platform.Android.ViewRenderer<Map, global::Android.Gms.Maps.MapView>
    {
        public MapRenderer(AContext context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Map> e)
        {
            if (Control == null)
            {
                SetNativeControl(new global::Android.Gms.Maps.MapView(Context));
                AndroidDevice.Current.Post(() => OnMapReady(Control.Map));
            }
        }

        protected virtual void OnMapReady(global::Android.Gms.Maps.GoogleMap map)
        {
        }
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        /// <summary>
        /// Only shows a message in this stub; Xamarin.Forms.Maps on Android also initializes the
        /// Google Maps SDK with the activity.
        /// </summary>
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle) => AndroidDevice.Current.Show("plugin ready: Xamarin.Forms.Maps");
    }
}
