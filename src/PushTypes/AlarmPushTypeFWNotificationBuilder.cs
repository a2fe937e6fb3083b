/*
 * Builds the Android notification for an alarm or info push and adds two feedback actions that
 * send broadcasts. The constructor picks the channel: "info" or "fwalarm" by default, or on API 26
 * and later, a channel already registered under AlarmschleifeId. In that case the channel's
 * do-not-disturb bypass setting becomes CanBypassDnD. AndroidPushUtils.RunNotification calls
 * CreateBuilder, uses PendingIntentId as the notification id, and uses CanBypassDnD to decide on
 * filter and volume changes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using Android.OS;
using Android.Runtime;
using FWmobile.API.Transfer.Alarm;
using FWmobile.Push.PushTypes;

namespace FWmobile.Droid.PushTypes
{
    public class AlarmPushTypeFWNotificationBuilder : PushTypeFWNotificationBuilder
    {
        private readonly NotificationObject _notificationObject;
        private readonly AlarmFWPushData _alarmFwPushData;
        private readonly PendingIntent _resultPendingIntent;
        private string _channelId;

        public int PendingIntentId { get; }
        /// <summary>
        /// True only when a channel named after AlarmschleifeId exists and allows bypassing
        /// do-not-disturb.
        /// </summary>
        public bool CanBypassDnD { get; }

        public AlarmPushTypeFWNotificationBuilder(NotificationObject notificationObject, AlarmFWPushData alarmFwPushData, PendingIntent resultPendingIntent,
            int pendingIntentId, bool isInfo)
        {
            _notificationObject = notificationObject;
            _alarmFwPushData = alarmFwPushData;
            _resultPendingIntent = resultPendingIntent;
            PendingIntentId = pendingIntentId;

            _channelId = isInfo ? "info" : "fwalarm";
            CanBypassDnD = false;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
                // For example, AlarmschleifeId 42 is looked up as channel "42". When no such
                // channel exists, the default channel and CanBypassDnD false remain.
                NotificationChannel notificationChannel = notificationManager.GetNotificationChannel(alarmFwPushData.AlarmschleifeId.ToString());

                if (notificationChannel != null)
                {
                    _channelId = alarmFwPushData.AlarmschleifeId.ToString();
                    CanBypassDnD = notificationChannel.CanBypassDnd();
                }
            }
        }



        public NotificationCompat.Builder CreateBuilder()
        {
            var context = Application.Context;
          
            // Max priority ranks the notification on versions before API 26. From API 26 on, the
            // channel's importance and sound take precedence over these builder settings.
            var notificationBuilder = new NotificationCompat.Builder(context, _channelId)
                .SetAutoCancel(true)
                .SetContentIntent(_resultPendingIntent)
                .SetSound(AndroidPushUtils.CreateSoundUri(_notificationObject))
                .SetColor(Color.Rgb(153, 0, 0).ToArgb())
                .SetSmallIcon(Resource.Drawable.notification_icon)
                .SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, Resource.Drawable.appiconfw))
                .SetContentTitle(_notificationObject.Title)
                .SetPriority((int)NotificationPriority.Max)
                .SetChannelId(_channelId)
                .SetContentText(_notificationObject.Message);

            // PendingIntentId goes into both actions, so each feedback broadcast carries the id
            // the notification is posted under.
            AddKommeKommeNichtActions(_alarmFwPushData, notificationBuilder, PendingIntentId);

            return notificationBuilder;
        }

        private static void AddKommeKommeNichtActions(AlarmFWPushData alarmFwPushData, NotificationCompat.Builder builder, int pendingIntentId)
        {
            // Icon 0 means the action has no icon; the label is shown as given.
            var kommeAction = new NotificationCompat.Action.Builder(0, "Komme",
                    CreateKommeIntent(alarmFwPushData, pendingIntentId))
                .Build();

            var kommeNichtAction = new NotificationCompat.Action.Builder(0, "Komme nicht",
                    CreateKommeNichtIntent(alarmFwPushData, pendingIntentId))
                .Build();

            builder.AddAction(kommeAction).AddAction(kommeNichtAction);
        }

        private static PendingIntent CreateKommeNichtIntent(AlarmFWPushData alarmFwPushData, int pendingIntentId)
        {
            return CreateIntent(alarmFwPushData, pendingIntentId, (int)FwAlarmFeedbackStatus.NotComing);
        }

        private static PendingIntent CreateKommeIntent(AlarmFWPushData alarmFwPushData, int pendingIntentId)
        {
            return CreateIntent(alarmFwPushData, pendingIntentId, (int)FwAlarmFeedbackStatus.Coming);
        }

        private static PendingIntent CreateIntent(AlarmFWPushData alarmFwPushData,
            int pendingIntentId,
            int feedbackStatus)
        {
            // Receivers match this broadcast by its action string. The extras carry the alarm id,
            // the FwAlarmFeedbackStatus value as an int, and the notification id.
            var intent = new Intent("fwmobile.droid.alarmfeedback");
            intent.PutExtra("data", alarmFwPushData.AlarmId);
            intent.PutExtra("feedback", feedbackStatus);
            intent.PutExtra("notificationIntentId", pendingIntentId);
            
            // The request code is the low 32 bits of the tick count, since an explicit long-to-int
            // cast truncates. Android matches PendingIntents by intent and request code but
            // ignores extras, so the code is what separates this one from an existing one with
            // other extras. Immutable stops the receiving side from changing the extras.
            return PendingIntent.GetBroadcast(Application.Context, (int) DateTime.Now.Ticks, intent, PendingIntentFlags.Immutable);
        }
    }
}
