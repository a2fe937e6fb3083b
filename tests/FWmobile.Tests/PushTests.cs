/*
 * Drives text push payloads (pushType, fwdata JSON and notification fields) through the app in the
 * foreground and the background. It checks the resulting notifications, channels, dialogs,
 * navigation, tracked events, do-not-disturb and volume handling, and refresh-token renewal.
 * Background cases go through PushInBackground, which sends the app home first. Foreground cases
 * push directly and expect a dialog and a page change instead of a notification.
 */
using System;
using System.Linq;
using Android.App;
using Android.Media;
using FWmobile.Droid;
using FWmobile.Droid.PushTypes;
using FWmobile.Helper;
using FWmobile.Push;
using FWmobile.Push.PushTypes;
using Xamarin.Forms;
using Xunit;

namespace FWmobile.Tests
{
    public class PushTests : DeviceTest
    {
        /// <summary>
        /// A critical alarm with AlarmId 7, AlarmschleifeId 3 and sound fire_alarm. Other tests
        /// derive variants with Replace.
        /// </summary>
        private const string Alarm = "pushType=2 fwdata={\"AlarmId\":7,\"AlarmschleifeId\":3} notification_title=Alarm notification_message=Brand notification_sound=fire_alarm notification_critical=1";

        private Notification PushInBackground(string push)
        {
            Device.Home();
            Device.WaitIdle();
            Push(push);
            // Single() fails unless the push produced exactly one notification.
            return Device.Notifications.Values.Single();
        }

        /// <summary>
        /// The cast assumes MainPage is a NavigationPage and throws otherwise.
        /// </summary>
        private static string CurrentPageTitle() => ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.Title;

        [Fact]
        public void BackgroundAlarmPostsNotificationWithButtons()
        {
            // With notification policy access granted, the alarm is expected to leave the
            // interruption filter at Priority.
            Device.NotificationPolicyAccess = true;
            var notification = PushInBackground(Alarm);
            Assert.Equal(InterruptionFilter.Priority, Device.InterruptionFilter);
            Assert.Equal("fwalarm", notification.ChannelId);
            Assert.Equal("Alarm", notification.Title);
            Assert.Equal("Brand", notification.BigText);
            // The sound name fire_alarm becomes a raw resource URI of the app package.
            Assert.Equal("android.resource://fwmobile.droid/raw/fire_alarm", notification.Sound.ToString());
            Assert.Equal(Android.Graphics.Color.Rgb(153, 0, 0).ToArgb(), notification.Color);
            Assert.Equal(Resource.Drawable.notification_icon, notification.SmallIcon);
            Assert.Equal("appiconfw", notification.LargeIcon.Source);
            // The flags must be exactly AutoCancel, not merely include it.
            Assert.Equal(NotificationFlags.AutoCancel, notification.Flags);
            Assert.Equal(new[] { "Komme", "Komme nicht" }, notification.Actions.Select(a => a.Title));
            // A wake lock must be held for more than ten more seconds.
            Assert.True(Device.WakeLockUntil > DateTime.UtcNow.AddSeconds(10));
            var tracked = Device.Events.Single(e => e.Key == "Alarmpush - Background").Value;
            Assert.Equal("7", tracked["AlarmId"]);
            Assert.Equal("3", tracked["AlarmschleifeId"]);
            Assert.Empty(Device.Dialogs);
        }

        [Fact]
        public void InfoAlarmPostsOnInfoChannel()
        {
            Assert.Equal("info", PushInBackground(Alarm.Replace("pushType=2", "pushType=3")).ChannelId);
        }

        [Fact]
        public void SchleifeChannelBypassesDndAndRestoresVolume()
        {
            Device.NotificationPolicyAccess = true;
            // Opening settings for Schleife 3 creates channel "3", so an alarm with
            // AlarmschleifeId 3 posts there instead of on fwalarm. The filter is then All and both
            // streams are at maximum until the timers fire. After that, volumes 3 and 4 and the
            // Priority filter are expected back.
            Run(() => CrossPushNotificationListener.AndroidNotificationChannelSettings.OpenSettings(3, "Schleife 3"));
            var notification = PushInBackground(Alarm);
            Assert.Equal("3", notification.ChannelId);
            Assert.Equal(InterruptionFilter.All, Device.InterruptionFilter);
            Assert.Equal(Device.MaxVolume, Device.Volumes[Stream.Notification]);
            Assert.Equal(Device.MaxVolume, Device.Volumes[Stream.Ring]);
            Device.FireTimers();
            Device.WaitIdle();
            Assert.Equal(3, Device.Volumes[Stream.Notification]);
            Assert.Equal(4, Device.Volumes[Stream.Ring]);
            Assert.Equal(InterruptionFilter.Priority, Device.InterruptionFilter);
        }

        [Fact]
        public void ForegroundAlarmShowsMessageAndOpensAlarmPage()
        {
            // Pushed while the app is in front: no notification, a dialog with the message, and
            // the alarm page.
            Push(Alarm);
            Assert.Empty(Device.Notifications);
            Assert.Equal(new[] { "Brand" }, Device.Dialogs);
            Assert.Equal("Alarm 7", CurrentPageTitle());
        }

        [Fact]
        public void NoDataPushNotifiesInBackgroundAndAlertsInForeground()
        {
            // pushType 0 with empty fwdata shows a dialog in the foreground. In the background it
            // posts on no_data_notification with no buttons, and the empty sound falls back to the
            // system alarm alert.
            const string NoData = "pushType=0 fwdata= notification_title=Info notification_message=Übung notification_sound= notification_critical=0";
            Push(NoData);
            Assert.Equal(new[] { "Übung" }, Device.Dialogs);
            var notification = PushInBackground(NoData);
            Assert.Equal("no_data_notification", notification.ChannelId);
            Assert.Empty(notification.Actions);
            Assert.Equal("content://settings/system/alarm_alert", notification.Sound.ToString());
        }

        [Fact]
        public void TappedAlarmRunsOnceAppIsActive()
        {
            PushInBackground(Alarm);
            // Tapping the notification brings MainActivity to the top and opens the alarm page.
            // The pending PushToRunWhenActive is cleared afterwards, and no dialog is shown.
            Device.Tap(Device.Notifications.Keys.Single());
            Device.WaitIdle();
            Assert.Empty(Device.Notifications);
            Assert.IsType<MainActivity>(Device.Top);
            Assert.Equal("Alarm 7", CurrentPageTitle());
            Assert.Null(FwSettings.PushToRunWhenActive);
            Assert.Empty(Device.Dialogs);
        }

        [Fact]
        public void PushWithoutTitleIsTracked()
        {
            // A push without a title is tracked with its type, data, device and user ids, and each
            // raw field is prefixed with messagedata_.
            Push("pushType=1 fwdata=x");
            var tracked = Device.Events.Single(e => e.Key == "Push ohne Message").Value;
            Assert.Equal("1", tracked["PushType"]);
            Assert.Equal("x", tracked["FWdata"]);
            Assert.Equal(FwSettings.DeviceID, tracked["DeviceId"]);
            Assert.True(tracked.ContainsKey("UserId"));
            Assert.Equal("1", tracked["messagedata_pushType"]);
            Assert.Equal("x", tracked["messagedata_fwdata"]);
        }

        [Fact]
        public void RefreshTokenPushRenewsTokenRunningOrNot()
        {
            // A pushType=1 push renews the refresh token both while running and while at home.
            // Each time the server must hold the same token as FwSettings.
            Push("pushType=1 fwdata=");
            var first = FwSettings.RefreshToken;
            Assert.Equal(Portal.RefreshTokens[FwSettings.DeviceID], first);
            Device.Home();
            Device.WaitIdle();
            Push("pushType=1 fwdata=");
            Assert.NotEqual(first, FwSettings.RefreshToken);
            Assert.Equal(Portal.RefreshTokens[FwSettings.DeviceID], FwSettings.RefreshToken);
        }

        [Fact]
        public void SoundUriFallsBackToDefaultAlarm()
        {
            // A NotificationObject without Sound falls back to the system alarm alert URI, and a
            // named sound maps to the raw resource of that name.
            Assert.Equal("content://settings/system/alarm_alert", AndroidPushUtils.CreateSoundUri(new NotificationObject()).ToString());
            Assert.Equal("android.resource://fwmobile.droid/raw/board_alarm", AndroidPushUtils.CreateSoundUri(new NotificationObject { Sound = "board_alarm" }).ToString());
        }
    }
}
