/*
 * Checks how alarm feedback reaches the server and what happens to the alarm notification. Each
 * test posts a pushType=2 alarm while the app sits at the home screen. It then triggers feedback,
 * either with a notification button or with a bare broadcast, and inspects Portal.Feedback and
 * Device.Notifications.
 */
using System.Linq;
using Android.Content;
using FWmobile.Helper;
using Xunit;

namespace FWmobile.Tests
{
    public class FeedbackTests : DeviceTest
    {
        /// <summary>
        /// Going home and waiting for idle makes the push get handled in the background, so it
        /// posts a notification. Single() fails unless exactly one notification exists, and its key
        /// is the id that Press needs.
        /// </summary>
        private int PostAlarm(int alarmId)
        {
            Device.Home();
            Device.WaitIdle();
            Push($"pushType=2 fwdata={{\"AlarmId\":{alarmId},\"AlarmschleifeId\":1}} notification_title=Alarm notification_message=Brand notification_sound= notification_critical=0");
            return Device.Notifications.Keys.Single();
        }

        /// <summary>
        /// Button 1 is expected to report status 10 and button 2 status 0. Alarm ids 101 and 102
        /// keep the two cases apart in Portal.Feedback.
        /// </summary>
        [Theory]
        [InlineData(1, 10)]
        [InlineData(2, 0)]
        public void ButtonSendsFeedbackAndRemovesNotification(int button, int status)
        {
            var alarmId = 100 + button;
            var id = PostAlarm(alarmId);
            Device.Press(id, button);
            Device.WaitIdle();
            Assert.Contains((alarmId, status), Portal.Feedback);
            Assert.Empty(Device.Notifications);
        }

        [Fact]
        public void BroadcastWithoutNotificationIdLeavesNotifications()
        {
            var id = PostAlarm(200);
            // The intent carries the alarm id and feedback but no notification id, so the feedback
            // is recorded while the notification stays.
            Device.SendBroadcast(new Intent("fwmobile.droid.alarmfeedback").PutExtra("data", 200).PutExtra("feedback", 10));
            Device.WaitIdle();
            Assert.Contains((200, 10), Portal.Feedback);
            Assert.True(Device.Notifications.ContainsKey(id));
        }

        [Fact]
        public void UnreachableServerLeavesNotification()
        {
            var id = PostAlarm(300);
            // With an unreachable server URL sending fails, and the notification must remain.
            FwSettings.ServerUrl = "http://127.0.0.1:1";
            Device.Press(id, 1);
            Device.WaitIdle();
            Assert.True(Device.Notifications.ContainsKey(id));
        }
    }
}
