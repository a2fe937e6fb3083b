/*
 * Handles a push that carries no data. In the background it posts a plain notification on the
 * "no_data_notification" channel, whose tap opens the app. When the app is active, it shows the
 * message in an alert dialog instead.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using FWmobile.Push;
using FWmobile.Push.PushTypes;

namespace FWmobile.Droid.PushTypes
{
    public class AndroidNoDataPushType : PushType
    {
        private readonly NotificationObject _notificationObject;

        public AndroidNoDataPushType(NotificationObject notificationObject)
        {
            _notificationObject = notificationObject;
        }

        protected override async Task RunNotificationBackgroundApp()
        {
            var context = Application.Context;

            var launchIntent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            // No extras are added, so the opened activity gets only the plain launch intent. The
            // id below is a 16-bit value used as both request code and notification id, as in the
            // alarm push.
            launchIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);

            var notificationIntentId = (int)DateTime.Now.Ticks & 0xffff;
            var resultPendingIntent = PendingIntent.GetActivity(context, notificationIntentId, launchIntent, PendingIntentFlags.Immutable);


            AndroidPushUtils.RunNotification(new NoDataPushTypeFWNotificationBuilder(_notificationObject, resultPendingIntent, notificationIntentId), _notificationObject);
        }

        protected override async Task RunNotificationActiveApp()
        {
            FWmobile.Helper.Dialogs.Alert(_notificationObject.Message);
        }
    }
}
