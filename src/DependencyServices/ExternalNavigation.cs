/*
 * Starts navigation to a coordinate in an external app chosen by ExternalNavigationProvider, and
 * reports whether that app can be used. The Sygic case uses a custom-scheme view intent and an
 * installed-package lookup. Both Google Maps cases go through Plugin.ExternalMaps and are always
 * reported as available.
 */
using FWmobile.DependencyServices;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Plugin.CurrentActivity;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;
using System;
using System.Globalization;

[assembly: Xamarin.Forms.Dependency(typeof(FWmobile.Droid.DependencyServices.ExternalNavigation))]

namespace FWmobile.Droid.DependencyServices
{
    public class ExternalNavigation : IExternalNavigation
    {
        private const string SygicPackage = "com.sygic.aura";
        private const string SygicUri = "com.sygic.aura://coordinate|{0}|{1}|drive";

        public void StartNavigation(double toLatitude, double toLongitude, ExternalNavigationProvider provider, string? description = null)
        {
            // Provider values not listed here fall through without starting anything.
            switch (provider)
            {
                case ExternalNavigationProvider.Sygic:
                    RunSygic(toLatitude, toLongitude, description);
                    break;
                case ExternalNavigationProvider.GoogleMapsGo:
                case ExternalNavigationProvider.GoogleMaps:
                    CrossExternalMaps.Current.NavigateTo(description, toLatitude, toLongitude, NavigationType.Default);
                    break;
            }
        }

        public bool IsAppInstalled(ExternalNavigationProvider provider)
        {
            switch (provider)
            {
                case ExternalNavigationProvider.Sygic:
                    return IsAppInstalled(SygicPackage);
                case ExternalNavigationProvider.GoogleMapsGo:
                case ExternalNavigationProvider.GoogleMaps:
                    return true;
                // Any other provider value throws ArgumentOutOfRangeException, whereas
                // StartNavigation silently ignores it.
                default:
                    throw new ArgumentOutOfRangeException(nameof(provider));
            }
        }

        private void RunSygic(double toLatitude, double toLongitude, string description)
        {
            // Longitude fills the first slot and latitude the second. Invariant culture keeps the
            // decimal point, so latitude 48.5 and longitude 11.25 give coordinate|11.25|48.5|drive
            // even where the current culture would write 11,25.
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(string.Format(SygicUri, toLongitude.ToString(CultureInfo.InvariantCulture), toLatitude.ToString(CultureInfo.InvariantCulture))));
            CrossCurrentActivity.Current.Activity.StartActivity(intent);
        }

        private bool IsAppInstalled(string packageName)
        {
            try
            {
                var info = Application.Context.PackageManager.GetApplicationInfo(packageName, 0);
                // An installed but disabled app counts as not installed; an unknown package name
                // raises NameNotFoundException, handled below.
                return info.Enabled;
            }
            catch (PackageManager.NameNotFoundException)
            {
                return false;
            }
        }
    }
}
