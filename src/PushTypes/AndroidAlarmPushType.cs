/*
 * Handles an alarm or info push for three app states. In the background it posts a notification
 * whose tap reopens the app with the push data, and logs an App Center event with both ids. When
 * the app is active, or once it becomes active, it hands the alarm id to PushNavigatorFactory; the
 * message is passed only in the active case.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using Android.OS;
using Android.Media;
using Newtonsoft.Json;
using FWmobile.API.ApiV3;
using FWmobile.Helper;
using FWmobile.Push;
using FWmobile.Push.PushTypes;

namespace FWmobile.Droid.PushTypes
{
    public class AndroidAlarmPushType : PushType
    {
        private readonly AlarmFWPushData _alarmFwPushData;
        private readonly NotificationObject _notificationObject;
        private readonly bool _isInfo;

        public AndroidAlarmPushType(AlarmFWPushData alarmFwPushData, NotificationObject notificationObject, bool isInfo)
        {
            _alarmFwPushData = alarmFwPushData;
            _notificationObject = notificationObject;
            _isInfo = isInfo;
        }

        protected override async Task RunNotificationBackgroundApp()
        {
            var context = Application.Context;

            var launchIntent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            // pushType 3 marks an info alarm and 2 a regular one; fwdata carries the whole push
            // data as JSON for the activity that gets opened.
            launchIntent.PutExtra("pushType", _isInfo ? 3 : 2);
            launchIntent.PutExtra("fwdata", JsonConvert.SerializeObject(_alarmFwPushData));
            // ClearTop with SingleTop delivers the intent to an existing activity instance on top
            // instead of stacking a new one.
            launchIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);

            // The cast keeps the low bits of the tick count and the mask keeps 16 of them, giving
            // 0 to 65535. This value is the PendingIntent request code, the notification id, and
            // the id sent with the feedback actions.
            var notificationIntentId = (int)DateTime.Now.Ticks & 0xffff;
            var resultPendingIntent = PendingIntent.GetActivity(context, notificationIntentId, launchIntent, PendingIntentFlags.Immutable);

            AndroidPushUtils.RunNotification(new AlarmPushTypeFWNotificationBuilder(_notificationObject, _alarmFwPushData, resultPendingIntent, notificationIntentId, _isInfo), _notificationObject);


            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Alarmpush - Background", new Dictionary<string, string>
            {
                { "AlarmId", _alarmFwPushData.AlarmId.ToString() },
                { "AlarmschleifeId", _alarmFwPushData.AlarmschleifeId.ToString() }
            });
        }

        public override async Task RunNotificationOnceActiveApp()
        {
            await PushNavigatorFactory.HandlePush("alarmpush", _alarmFwPushData.AlarmId.ToString(), null);
        }

        protected override async Task RunNotificationActiveApp()
        {
            await PushNavigatorFactory.HandlePush("alarmpush", _alarmFwPushData.AlarmId.ToString(), _notificationObject.Message);
        }

    }
}
