/*
 * Resolves each Android dependency service through DependencyService and checks its effect on
 * Device. It covers package lookups, navigation intents, image conversion, file storage with
 * progress and cancellation, place search, photo picking, notification-channel settings, and the
 * copying of bundled sounds to Ringtones. Helpers in the class keep lookups failing loudly and
 * progress reports synchronous.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Maps.Model;
using FWmobile.DependencyServices;
using FWmobile.Droid;
using FWmobile.Helper;
using FWmobile.Push;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace FWmobile.Tests
{
    public class ServiceTests : DeviceTest
    {
        /// <summary>
        /// Throws naming the interface when nothing is registered, instead of failing later with a
        /// null reference.
        /// </summary>
        private T Service<T>() where T : class => DependencyService.Get<T>() ?? throw new InvalidOperationException(typeof(T).Name + " is not registered");

        [Fact]
        public void AppVersionReadsInstalledPackage()
        {
            var appVersion = Service<IAppVersion>();
            Assert.Equal("1.0", appVersion.CurrentAppVersion);
            Assert.Equal(Device.InstallTime, appVersion.InstallationTime);
            Assert.Equal(Device.InstallTime, appVersion.LastUpdateTime);
        }

        [Fact]
        public void ExternalNavigationStartsNavigationApps()
        {
            var navigation = Service<IExternalNavigation>();
            Assert.False(navigation.IsAppInstalled(ExternalNavigationProvider.Sygic));
            // A package entry whose second field is false still counts as not installed.
            Device.Packages["com.sygic.aura"] = (1, false);
            Assert.False(navigation.IsAppInstalled(ExternalNavigationProvider.Sygic));
            Device.Packages["com.sygic.aura"] = (1, true);
            Assert.True(navigation.IsAppInstalled(ExternalNavigationProvider.Sygic));
            // GoogleMapsGo reports installed without any package entry. An undefined provider
            // value throws ArgumentOutOfRangeException.
            Assert.True(navigation.IsAppInstalled(ExternalNavigationProvider.GoogleMapsGo));
            Assert.Throws<ArgumentOutOfRangeException>(() => navigation.IsAppInstalled((ExternalNavigationProvider)99));

            navigation.StartNavigation(49.25, 8.5, ExternalNavigationProvider.Sygic);
            navigation.StartNavigation(49.25, 8.5, ExternalNavigationProvider.GoogleMaps, "Wache 1");
            // The Sygic URI puts longitude before latitude. The geo URI repeats the coordinates in
            // q and escapes the label's space as %20.
            Assert.Equal(new[] { "com.sygic.aura://coordinate|8.5|49.25|drive", "geo:49.25,8.5?q=49.25,8.5(Wache%201)" }, Device.ExternalIntents.Select(i => i.Data.ToString()));
            Assert.All(Device.ExternalIntents, i => Assert.Equal(Intent.ActionView, i.Action));
        }

        [Fact]
        public void ImageConverterReturnsSameStream()
        {
            var stream = new MemoryStream();
            // The same stream instance comes back rather than a converted copy.
            Assert.Same(stream, Service<IImageConverter>().ConvertPngToJpeg(stream));
        }

        [Fact]
        public async Task LocalStorageStoresOpensAndDeletesFiles()
        {
            var storage = Service<ILocalStorage>();
            var progress = new List<int>();
            var data = new byte[300000];
            await storage.StoreFileAsync(new MemoryStream(data), data.Length, "plan.pdf", new SyncProgress(progress), CancellationToken.None);
            // For 300000 bytes the progress runs 87, 100, 100. 87 matches 262144 of 300000 bytes
            // (87.38 percent, truncated); the remaining bytes and the finish both report 100.
            Assert.Equal(new[] { 87, 100, 100 }, progress);
            Assert.True(storage.FileExists("plan.pdf"));
            Assert.Equal(data.Length, new FileInfo(Path.Combine(MainApplication.AppContext.FilesDir.AbsolutePath, "plan.pdf")).Length);

            // OpenFile wraps a view intent for a file-provider content URI in a chooser titled
            // "<name> öffnen" and grants read permission.
            storage.OpenFile("plan.pdf", "application/pdf");
            var chooser = Device.ExternalIntents.Single();
            Assert.Equal("plan.pdf öffnen", chooser.GetStringExtra("android.intent.extra.TITLE"));
            var view = (Intent)chooser.Extras.Values["android.intent.extra.INTENT"];
            Assert.Equal("content://fwmobile.droid.fileprovider/files/plan.pdf", view.Data.ToString());
            Assert.Equal("application/pdf", view.Type);
            Assert.Equal(ActivityFlags.GrantReadUriPermission, view.Flags);

            storage.DeleteFile("plan.pdf");
            Assert.False(storage.FileExists("plan.pdf"));
        }

        [Fact]
        public async Task CancelledStoringStops()
        {
            var storage = Service<ILocalStorage>();
            // An already cancelled token throws, yet the file exists with length 0.
            // FileInfo.Length would throw if it were absent.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => storage.StoreFileAsync(new MemoryStream(new byte[10]), 10, "x.bin", null, new CancellationToken(true)));
            Assert.Equal(0, new FileInfo(Path.Combine(MainApplication.AppContext.FilesDir.AbsolutePath, "x.bin")).Length);
        }

        [Fact]
        public async Task PlacesApiFindsPlacesInsideBox()
        {
            Device.Places.Add(("p1", "Feuerwache Nord", new LatLng(49.01, 8.40)));
            Device.Places.Add(("p2", "Feuerwache Süd", new LatLng(48.50, 8.40)));
            Device.Places.Add(("p3", "Feuerwache Ost", new LatLng(49.0, 8.46)));
            var places = Service<INativePlacesApi>();
            // Around (49.0, 8.4) with a 5 km radius, p1 (about 1.1 km north) and p3 (about 4.4 km
            // east) fall inside. p2, about 55 km south, does not.
            var span = MapSpan.FromCenterAndRadius(new Position(49.0, 8.4), Distance.FromMeters(5000));

            var results = (await places.GetPredictions("feuerwache", span, CancellationToken.None)).ToList();
            Assert.True(MainApplication.GoogleApiClient.IsConnected);
            Assert.Equal(new[] { ("Feuerwache Nord", "p1"), ("Feuerwache Ost", "p3") }, results.Select(r => (r.Description, r.PlaceId)));
            // A cancelled token yields an empty result rather than an exception.
            Assert.Empty(await places.GetPredictions("feuerwache", span, new CancellationToken(true)));

            var details = await places.GetDetails("p2");
            Assert.Equal(48.50, details.Coordinate.Latitude);
            // An unknown place id yields null details, and DisconnectAndRelease disconnects the
            // shared client.
            Assert.Null(await places.GetDetails("unknown"));
            places.DisconnectAndRelease();
            Assert.False(MainApplication.GoogleApiClient.IsConnected);
        }

        [Fact]
        public async Task PhotoPickerReturnsPickedImageOrNull()
        {
            var file = Path.Combine(Device.DataDir, "photo.png");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            var picker = Service<IPhotoPickerService>();

            // The picker launches a chooser titled "Auswählen", and the task completes only once
            // ReturnResult delivers a file.
            var pick = picker.GetImageAsync();
            Assert.Equal("Auswählen", Device.ExternalIntents.Single().GetStringExtra("android.intent.extra.TITLE"));
            Device.ReturnResult(file);
            var picked = await pick;
            // The name starts with "Bild - " and the content type follows the png extension.
            // Returning null instead makes the task yield null.
            Assert.StartsWith("Bild - ", picked.Name);
            Assert.Equal("image/png", picked.ContentType);
            Assert.Equal(3, picked.Stream.Length);
            picked.Stream.Dispose();

            pick = picker.GetImageAsync();
            Device.ReturnResult(null);
            Assert.Null(await pick);
        }

        [Fact]
        public void ChannelSettingsRecreateMissingChannelAndOpenSettings()
        {
            var settings = CrossPushNotificationListener.AndroidNotificationChannelSettings;
            // Opening settings for a missing channel creates it first, with an empty name when
            // none is given and fire_alarm sound, DND bypass, lights and vibration. It then
            // launches the channel settings screen for the app and channel id.
            Run(() => settings.OpenSettings(5, null));
            var channel = Device.Channels["5"];
            Assert.Equal("", channel.Name);
            Assert.Equal("android.resource://fwmobile.droid/raw/fire_alarm", channel.Sound.ToString());
            Assert.True(channel.CanBypassDnd() && channel.ShouldShowLights() && channel.ShouldVibrate());
            var intent = Device.ExternalIntents.Single();
            Assert.Equal("android.settings.CHANNEL_NOTIFICATION_SETTINGS", intent.Action);
            Assert.Equal("fwmobile.droid", intent.GetStringExtra("android.provider.extra.APP_PACKAGE"));
            Assert.Equal("5", intent.GetStringExtra("android.provider.extra.CHANNEL_ID"));

            // A second call keeps the existing channel object, even with a name this time, and
            // launches the settings again.
            Run(() => settings.OpenSettings(5, "Schleife 5"));
            Assert.Same(channel, Device.Channels["5"]);
            Assert.Equal(2, Device.ExternalIntents.Count);
        }

        [Fact]
        public void SoundsAreCopiedToRingtones()
        {
            var ringtones = Path.Combine(Device.DataDir, "sdcard", "Ringtones");
            // Ordinal ordering keeps the expected file list stable. The four bundled sounds are
            // registered in MediaStore under these titles, each marked as an alarm.
            Assert.Equal(new[] { "admin.wav", "board_alarm.mp3", "board_alarm_critical.mp3", "fire_alarm.wav" }, Directory.GetFiles(ringtones).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal(new[] { "DME1", "DME1", "Info", "Standard Alarm" }, Device.MediaStore.Select(v => (string)v.Values["title"]).OrderBy(t => t));
            Assert.All(Device.MediaStore, v => Assert.Equal(true, v.Values["is_alarm"]));
        }

        /// <summary>
        /// Records each value synchronously in order. Progress&lt;T&gt; would post reports through
        /// the synchronization context, so the list could still be incomplete when the assertion
        /// runs.
        /// </summary>
        private class SyncProgress : IProgress<int>
        {
            private readonly List<int> _values;

            public SyncProgress(List<int> values)
            {
                _values = values;
            }

            public void Report(int value) => _values.Add(value);
        }
    }
}
