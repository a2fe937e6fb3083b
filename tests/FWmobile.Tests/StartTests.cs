/*
 * Checks the state left by app start-up and the app lifecycle. It covers the notification
 * channels, application and push wiring, the feedback receiver, push token registration and
 * renewal, running and background flags, and the forwarding of permission results and NFC intents.
 */
using System.Linq;
using Android.Content;
using FWmobile.DependencyServices;
using FWmobile.Droid;
using FWmobile.Droid.DependencyServices;
using FWmobile.Helper;
using FWmobile.Push;
using Xamarin.Forms;
using Xunit;

namespace FWmobile.Tests
{
    public class StartTests : DeviceTest
    {
        [Fact]
        public void BootCreatesChannelsAndLoadsApp()
        {
            // The info channel uses the admin sound. no_data_notification must not bypass
            // do-not-disturb, while fwalarm uses fire_alarm and does bypass it.
            Assert.Equal("android.resource://fwmobile.droid/raw/admin", Device.Channels["info"].Sound.ToString());
            Assert.False(Device.Channels["no_data_notification"].CanBypassDnd());
            Assert.Equal("android.resource://fwmobile.droid/raw/fire_alarm", Device.Channels["fwalarm"].Sound.ToString());
            Assert.True(Device.Channels["fwalarm"].CanBypassDnd());
            Assert.NotNull(Device.VmPolicy);
            Assert.Same(Device.App, MainApplication.AppContext);
            Assert.True(CrossPushNotificationListener.IsAndroid);
            Assert.IsType<AppState>(CrossPushNotificationListener.CrossAppState);
            // The feedback receiver must be registered with a filter for the alarm feedback action
            // used by the feedback broadcasts.
            Assert.Contains(Device.Receivers, r => r.Receiver is AlarmFeedbackBroadcastReceiver && r.Filter.Actions.Contains("fwmobile.droid.alarmfeedback"));
            Assert.IsType<MainActivity>(Device.Top);
            Assert.Equal(new[] { "MainActivity" }, Device.Activities.Select(a => a.GetType().Name));
            Assert.IsType<App>(Application.Current);
        }

        [Fact]
        public void RegistrationSendsTokenToServer()
        {
            // The token obtained at start-up must already be stored on the server under
            // FwSettings.DeviceID.
            Assert.Equal(Device.Token, Portal.PushTokens[FwSettings.DeviceID]);
        }

        [Fact]
        public void NewTokenIsSentToServer()
        {
            var first = Device.Token;
            Device.NewToken();
            Device.WaitIdle();
            Assert.NotEqual(first, Device.Token);
            Assert.Equal(Device.Token, Portal.PushTokens[FwSettings.DeviceID]);

            // The renewal against an unreachable server has no assertion. The test only requires
            // that no exception escapes.
            FwSettings.ServerUrl = "http://127.0.0.1:1";
            Device.NewToken();
            Device.WaitIdle();
        }

        [Fact]
        public void HomeAndOpenFollowLifecycle()
        {
            var appState = DependencyService.Get<IAppState>();
            Assert.True(appState.IsRunning);
            // After going home, the assertions expect both IsRunning and IsBackground to be false.
            // Reopening sets the activity running and not backgrounded.
            Device.Home();
            Device.WaitIdle();
            Assert.False(appState.IsRunning);
            Assert.False(appState.IsBackground);
            Device.Open();
            Device.WaitIdle();
            Assert.True(MainApplication.IsActivityRunning);
            Assert.False(MainApplication.IsActivityBackgrounded);
        }

        [Fact]
        public void PermissionResultsAndNfcIntentsReachStandIns()
        {
            // Request code 3 with CAMERA granted must reach both permission handlers. The NFC
            // intent's action and extras, and the NFC resume, must each appear among the shown
            // messages.
            Device.PermissionResult(3, "android.permission.CAMERA", true);
            Device.NewIntent(new Intent("android.nfc.action.NDEF_DISCOVERED").PutExtra("android.nfc.extra.ID", "04A1"));
            Device.WaitIdle();
            Assert.True(WasShown("ZXing permissions: request 3 android.permission.CAMERA=Granted"));
            Assert.True(WasShown("Plugin.Permissions: request 3 android.permission.CAMERA=Granted"));
            Assert.True(WasShown("NFC intent: android.nfc.action.NDEF_DISCOVERED {android.nfc.extra.ID=04A1}"));
            Assert.True(WasShown("NFC resumed"));
        }
    }
}
