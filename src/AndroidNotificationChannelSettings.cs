using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using FWmobile.DependencyServices;

namespace FWmobile.Droid
{
    public class AndroidNotificationChannelSettings : IAndroidNotificationChannelSettings
    {
        /// <summary>
        /// Used for the notification service, the package name and starting the settings activity,
        /// so it must not be null when OpenSettings runs.
        /// </summary>
        internal Context _context;

        public void OpenSettings(int schleifeId, string schleifeName)
        {
            NotificationManager notificationManager = (NotificationManager)_context.GetSystemService(Android.Content.Context.NotificationService);
            // The channel id is schleifeId as text, so 12 becomes "12". The same string is passed
            // as ExtraChannelId below, so the screen opens the channel checked or created here.
            if (notificationManager.GetNotificationChannel(schleifeId.ToString()) == null)
            {
                // channel is deleted, but we should restore
                AudioAttributes audioAttributes = new AudioAttributes.Builder()
                    .SetUsage(AudioUsageKind.Notification)
                    .Build();

                Android.Net.Uri soundUri = Android.Net.Uri.Parse("android.resource://" + _context.PackageName + "/raw/" + "fire_alarm");
                // A null schleifeName becomes an empty channel name.
                NotificationChannel channel =
                   new NotificationChannel(schleifeId.ToString(), schleifeName ?? "", Android.App.NotificationImportance.Max)
                   {
                       LockscreenVisibility = Android.App.NotificationVisibility.Public
                   };

                channel.SetShowBadge(true);
                channel.SetSound(soundUri, audioAttributes);
                channel.SetBypassDnd(true);
                channel.EnableLights(true);
                channel.EnableVibration(true);
                channel.LockscreenVisibility = Android.App.NotificationVisibility.Public;
                channel.ShouldVibrate();
                channel.ShouldShowLights();


                notificationManager.CreateNotificationChannel(channel);
            }
            var intent = new Intent(Android.Provider.Settings.ActionChannelNotificationSettings)
                            .PutExtra(Android.Provider.Settings.ExtraAppPackage, _context.PackageName)
                            .PutExtra(Android.Provider.Settings.ExtraChannelId, schleifeId.ToString());

            _context.StartActivity(intent);
        }
    }
}
