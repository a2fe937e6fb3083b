// Stand-ins for the plugins the app initialises and calls: App Center, Acr.UserDialogs, FFImageLoading, Syncfusion,
// ZXing.Net.Mobile, Plugin.CurrentActivity, Plugin.ExternalMaps, Plugin.NFC, Plugin.Permissions and Xamarin.Essentials' platform part.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.StandIn;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AndroidDevice.Current.Events.Add(new KeyValuePair<string, IDictionary<string, string>>(name, properties));
            AndroidDevice.Current.Show($"analytics: {name} {{{string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value))}}}");
        }
    }
}

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; private set; }

        /// <summary>
        /// The activity factory is ignored in this stub, unlike Acr.UserDialogs, which uses it to
        /// find the top activity to show dialogs on.
        /// </summary>
        public static void Init(Func<Activity> topActivityFactory) => Instance = new DeviceDialogs();

        /// <summary>Shows alert dialogs on the device.</summary>
        private class DeviceDialogs : IUserDialogs
        {
            public IDisposable Alert(string message, string title = null, string okText = null)
            {
                AndroidDevice.Current.Dialogs.Add(message);
                AndroidDevice.Current.Show("dialog: " + message);
                // This stub returns null, unlike Acr.UserDialogs, which returns a disposable that
                // dismisses the alert.
                return null;
            }
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) => AndroidDevice.Current.Show("plugin ready: FFImageLoading");
    }
}

namespace Syncfusion.XForms.Android.PopupLayout
{
    public static class SfPopupLayoutRenderer
    {
        public static void Init() => AndroidDevice.Current.Show("plugin ready: Syncfusion PopupLayout");
    }
}

namespace ZXing.Mobile
{
    public static class MobileBarcodeScanner
    {
        public static void Initialize(Application application) => AndroidDevice.Current.Show("plugin ready: ZXing scanner");
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init() => AndroidDevice.Current.Show("plugin ready: ZXing Forms");
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) =>
            AndroidDevice.Current.Show($"ZXing permissions: request {requestCode} {string.Join(", ", permissions.Zip(grantResults, (p, g) => p + "=" + g))}");
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, global::Android.OS.Bundle bundle) => AndroidDevice.Current.Show("plugin ready: Xamarin.Essentials");
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; set; }
    }
}

namespace Plugin.ExternalMaps.Abstractions
{
    public enum NavigationType
    {
        Default,
    }
}

namespace Plugin.ExternalMaps
{
    /// <summary>Starts a navigation intent for the coordinates and the name.</summary>
    public class CrossExternalMaps
    {
        public static CrossExternalMaps Current { get; } = new CrossExternalMaps();

        public Task<bool> NavigateTo(string name, double latitude, double longitude, Abstractions.NavigationType navigationType = Abstractions.NavigationType.Default)
        {
            var point = string.Format(CultureInfo.InvariantCulture, "{0},{1}", latitude, longitude);
            var uri = $"geo:{point}?q={point}({Uri.EscapeDataString(name ?? string.Empty)})";
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri)));
            return Task.FromResult(true);
        }
    }
}

namespace Plugin.NFC
{
    public static class CrossNFC
    {
        public static void Init(Activity activity) => AndroidDevice.Current.Show("plugin ready: NFC");

        public static void OnNewIntent(Intent intent) => AndroidDevice.Current.Show("NFC intent: " + intent);

        public static void OnResume() => AndroidDevice.Current.Show("NFC resumed");
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) =>
            AndroidDevice.Current.Show($"Plugin.Permissions: request {requestCode} {string.Join(", ", permissions.Zip(grantResults, (p, g) => p + "=" + g))}");
    }
}
