/*
 * Posts a notification built by a PushTypeFWNotificationBuilder. When the builder reports
 * CanBypassDnD, it also lifts do-not-disturb and raises the notification and ring volumes to
 * maximum for 15 seconds. Both changes are undone by one-shot Xamarin.Forms timers. The
 * notification is posted last under the builder's PendingIntentId, so a later post with the same
 * id replaces it. The builders also call CreateSoundUri to pick their sound.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using Android.Media;
using Android.OS;
using Xamarin.Forms;
using FWmobile.Push.PushTypes;

namespace FWmobile.Droid.PushTypes
{
    public class AndroidPushUtils
    {
        public static void RunNotification(PushTypeFWNotificationBuilder pushTypeFwNotificationBuilder,
            NotificationObject notificationObject)
        {
            var notificationManager = (NotificationManager) Android.App.Application.Context.GetSystemService(Context.NotificationService);
            var notification = BuildNotification(pushTypeFwNotificationBuilder, notificationObject);


            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                // Changing the interruption filter needs API 23 and notification policy access
                // granted by the user. Without that access this step is skipped, and only the
                // volume change below happens.
                if (pushTypeFwNotificationBuilder.CanBypassDnD && notificationManager.IsNotificationPolicyAccessGranted)
                {
                    // Sets the interruption filter to All, which turns do-not-disturb off for the
                    // whole device, and restores the previous filter with the volumes.
                    var previousFilter = notificationManager.CurrentInterruptionFilter;
                    notificationManager.SetInterruptionFilter(InterruptionFilter.All);
                    Device.StartTimer(TimeSpan.FromSeconds(15), () =>
                    {
                        notificationManager.SetInterruptionFilter(previousFilter);
                        return false;
                    });
                }
            }

            //WorkAround for bypass Do not disturb
            if (pushTypeFwNotificationBuilder.CanBypassDnD)
            {
                // Any exception from the volume change is swallowed, so the notification is still
                // posted.
                try
                {
                    HandleDndBypass();
                }
                catch (Exception)
                {
                }
            }

            // This assignment replaces every flag the built notification had with AutoCancel
            // alone.
            notification.Flags = NotificationFlags.AutoCancel;

            notificationManager.Notify(pushTypeFwNotificationBuilder.PendingIntentId, notification);
        }

        private static Notification BuildNotification(PushTypeFWNotificationBuilder pushTypeFwNotificationBuilder,
            NotificationObject notificationObject)
        {
            NotificationCompat.Builder builder = pushTypeFwNotificationBuilder.CreateBuilder();

            // BigTextStyle lets the full message show when the notification is expanded, instead
            // of a single truncated line.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
            {
                var bigTextStyle = new NotificationCompat.BigTextStyle();
                bigTextStyle.BigText(notificationObject.Message);

                builder.SetStyle(bigTextStyle);
            }

            return builder.Build();
        }

        private static void HandleDndBypass()
        {
            var audioManager = (AudioManager) Android.App.Application.Context.GetSystemService(Context.AudioService);

            var previousVolumeNotification = audioManager.GetStreamVolume(Stream.Notification);
            var previousVolumeRing = audioManager.GetStreamVolume(Stream.Ring);

            // Started first, so the volumes are restored even when raising one of them throws.
            // Returning false makes the timer fire only once.
            Device.StartTimer(TimeSpan.FromSeconds(15), () =>
            {
                audioManager.SetStreamVolume(Stream.Notification, previousVolumeNotification, VolumeNotificationFlags.PlaySound);
                audioManager.SetStreamVolume(Stream.Ring, previousVolumeRing, VolumeNotificationFlags.PlaySound);

                return false;
            });

            // PlaySound makes each volume change play the system feedback sound.
            audioManager.SetStreamVolume(Stream.Notification, audioManager.GetStreamMaxVolume(Stream.Notification), VolumeNotificationFlags.PlaySound);
            audioManager.SetStreamVolume(Stream.Ring, audioManager.GetStreamMaxVolume(Stream.Ring), VolumeNotificationFlags.PlaySound);
        }

        public static Android.Net.Uri CreateSoundUri(NotificationObject notificationObject)
        {
            // A null or empty Sound falls back to the default alarm ringtone.
            if (string.IsNullOrEmpty(notificationObject.Sound))
            {
                return RingtoneManager.GetDefaultUri(RingtoneType.Alarm);
            }

            try
            {
                return Android.Net.Uri.Parse($"android.resource://{Android.App.Application.Context.PackageName}/raw/{notificationObject.Sound}");
            }
            catch
            {
                return RingtoneManager.GetDefaultUri(RingtoneType.Alarm);
            }
        }
    }
}
