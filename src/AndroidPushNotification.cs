/*
 * Sets up push notifications on Android. Init installs an instance as
 * PushNotificationHandler.CrossPushNotification and records whether the device is on Android 8 or
 * later. On those versions it creates three channels: "info" with the admin sound,
 * "no_data_notification" with the default sound, and "fwalarm" with the fire_alarm sound. Register
 * asks Firebase for the token and passes this object as the success listener. OnSuccess logs the
 * token and then hands it to PushNotificationHandler.Listener.OnRegistered.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Firebase.Messaging;
using FWmobile.Push;
using FWmobile.Droid;
using System;

namespace FWmobile.Droid
{
    /// <summary>
    /// Derives from Java.Lang.Object so the instance can be handed to the Java task API as its
    /// IOnSuccessListener.
    /// </summary>
    public class AndroidPushNotification : Java.Lang.Object, IPushNotification, Android.Gms.Tasks.IOnSuccessListener
    {
        private const string Tag = "PushNotification";

        #region IOnSuccessListener

        public void OnSuccess(Java.Lang.Object result)
        {
            // The GetToken task's result is the token string, which is cast directly.
            var token = (string)result;
            Android.Util.Log.Debug(Tag, "Token: " + token);

            // The sender and app ids are read from generated Firebase resources only for logging;
            // nothing else uses them.
            Android.Util.Log.Debug(Tag, "Sender ID: " + MainApplication.AppContext.GetString(Resource.String.gcm_defaultSenderId));

            Android.Util.Log.Debug(Tag, "App ID: " + MainApplication.AppContext.Resources.GetString(Resource.String.google_app_id));

            PushNotificationHandler.Listener.OnRegistered(token, FWmobile.Helper.PushContextDeviceType.Android);
        }

        #endregion IOnSuccessListener

        #region IPushNotification

        public void Register()
        {
            // Returns at once; the token arrives later through OnSuccess on this same instance.
            FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
        }

        /// <summary>
        /// Initialisiert die Channels die für die Benachrichtigungen verwendet werden sollen.
        /// Verschiedene Channels dürfen unterschiedliche Priotäten haben.
        /// </summary>
        /// <param name="context"></param>
        public static void Init(Context context)
        {
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            PushNotificationHandler.CrossPushNotification = new AndroidPushNotification();
            // The flag is set from API level O (Android 8), the level at which channels exist.
            PushNotificationHandler.IsAndroid8OrHigher = Build.VERSION.SdkInt >= BuildVersionCodes.O;
            // Channels exist only from Android 8 on. Below that, Init only sets the handler and
            // the flag.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel("info", "Info", NotificationImportance.Max)
                {
                    LockscreenVisibility = Android.App.NotificationVisibility.Public
                };

                AudioAttributes audioAttributes = new AudioAttributes.Builder()
                    .SetUsage(AudioUsageKind.Notification)
                    .Build();

                var soundUri = Android.Net.Uri.Parse("android.resource://" + context.PackageName + "/raw/" + "admin");

                channel.SetShowBadge(true);
                channel.SetSound(soundUri, audioAttributes);
                channel.SetBypassDnd(true);
                channel.EnableLights(true);
                channel.EnableVibration(true);
                channel.LockscreenVisibility = Android.App.NotificationVisibility.Public;
                channel.ShouldVibrate();
                channel.ShouldShowLights();

                // Android keeps an existing channel's user-changed sound and importance when the
                // same id is created again. Calling Init repeatedly therefore does not reset user
                // choices.
                notificationManager.CreateNotificationChannel(channel);

                // The variables are reused for the second channel, which uses the system default
                // notification sound.
                soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                channel = new NotificationChannel("no_data_notification", "Sonstige", NotificationImportance.Max)
                {
                    LockscreenVisibility = Android.App.NotificationVisibility.Public
                };

                channel.SetShowBadge(true);
                channel.SetSound(soundUri, audioAttributes);
                // Unlike "info" and "fwalarm", this channel neither bypasses Do Not Disturb nor
                // uses lights.
                channel.SetBypassDnd(false);
                channel.EnableLights(false);
                channel.EnableVibration(true);
                channel.LockscreenVisibility = Android.App.NotificationVisibility.Public;
                channel.ShouldVibrate();
                channel.ShouldShowLights();
                notificationManager.CreateNotificationChannel(channel);

                soundUri = Android.Net.Uri.Parse("android.resource://" + context.PackageName + "/raw/" + "fire_alarm");
                // The "fwalarm" channel has the same settings as the per-id channel that
                // AndroidNotificationChannelSettings recreates.
                channel = new NotificationChannel("fwalarm", "Standardalarm", NotificationImportance.Max)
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
        }
        #endregion IPushNotification
    }
}
