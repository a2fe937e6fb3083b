/*
 * Builds the notification for a push without data on the fixed "no_data_notification" channel. It
 * uses the same sound, colour, icons, title, text and priority as the alarm builder, but has no
 * feedback actions. CanBypassDnD is always false, so AndroidPushUtils.RunNotification leaves
 * do-not-disturb and volumes untouched.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using FWmobile.Push.PushTypes;

namespace FWmobile.Droid.PushTypes
{
    public class NoDataPushTypeFWNotificationBuilder : PushTypeFWNotificationBuilder
    {
        private readonly NotificationObject _notificationObject;
        private readonly PendingIntent _resultPendingIntent;
        private string _channelId;

        public int PendingIntentId { get; }
        public bool CanBypassDnD => false;

        public NoDataPushTypeFWNotificationBuilder(NotificationObject notificationObject, PendingIntent resultPendingIntent,
            int pendingIntentId)
        {
            _notificationObject = notificationObject;
            _resultPendingIntent = resultPendingIntent;
            PendingIntentId = pendingIntentId;
            _channelId = "no_data_notification";
        }
        
        public NotificationCompat.Builder CreateBuilder()
        {
            var context = Application.Context;

            // The sound comes from CreateSoundUri, so an empty Sound uses the default alarm
            // ringtone. On API 26 and later the channel's own sound applies instead.
            return new NotificationCompat.Builder(context, _channelId)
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

        }
    }
}
