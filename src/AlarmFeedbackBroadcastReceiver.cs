/*
 * Sends the user's feedback on an alarm to the server from a notification button broadcast, then
 * cancels that notification. The intent carries the alarm data id, the feedback status and the
 * notification id. GoAsync keeps the broadcast alive while the request is awaited, and Finish in
 * the finally releases it whether the request succeeded or threw.
 */
using System;
using Android.App;
using Android.Content;
using FWmobile.API;
using FWmobile.API.Transfer.Alarm;
using FWmobile.Push;
using Java.Lang;
using Object = Java.Lang.Object;

namespace FWmobile.Droid
{
    [BroadcastReceiver(Enabled = true)]
    public class AlarmFeedbackBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Keeps the broadcast going until the request completes. When it fails, the notification
        /// stays, so its buttons can be pressed again.
        /// </summary>
        public async override void OnReceive(Context context, Intent intent)
        {
	        if (intent != null)
	        {
		        // Missing extras read as -1. Only the notification id is checked against -1; the
		        // other two values are passed to the request as read.
		        var alarmDataId = intent.GetIntExtra("data", -1);
		        var alarmFeedbackStatus = intent.GetIntExtra("feedback", -1);
                var intentId = intent.GetIntExtra("notificationIntentId", -1);
                // GoAsync must be called before the first await, while OnReceive is still running
                // synchronously.
                var pendingResult = GoAsync();

                try
                {
                    await FwMobileApiUtil.FwMobileApiv2Instance.SendAlarmFeedback(alarmDataId, (FwAlarmFeedbackStatus)alarmFeedbackStatus);

                    // Dismiss Notification
                    if (intentId != -1) {
                        NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
			            notificationManager?.Cancel(intentId);
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    pendingResult.Finish();
                }
	        }
        }
    }
}
