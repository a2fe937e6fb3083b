/*
 * Receives Firebase messages. For each data message it reads pushType and fwdata and wakes the
 * device briefly when no activity is running. It builds a PushType through the factory: with a
 * NotificationObject when the payload has notification fields, otherwise without one, and in that
 * case it also reports the whole payload to App Center Analytics. It then runs the push's
 * notification, passing whether the Forms app is running. OnNewToken forwards refreshed tokens to
 * the same listener that AndroidPushNotification.OnSuccess uses.
 */
using Android.App;
using Android.Util;
using Firebase.Messaging;
using FWmobile.Push;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Media;
using Acr.UserDialogs;
using Android.Content;
using Xamarin.Essentials;
using Xamarin.Forms;
using App = Xamarin.Forms.Application;
using Exception = System.Exception;
using FWmobile.DependencyServices;
using FWmobile.Droid.PushTypes;
using FWmobile.Helper;
using FWmobile.Push.PushTypes;
using FWmobile.API;

namespace FWmobile.Droid
{
    /// <summary>
    /// Klasse um Nachrichten der FirebaseMessaging zu empfangen.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT", "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class PushNotificationFirebaseListener : FirebaseMessagingService
    {

	    // The factory is built once per service instance, using the authenticated v3 API.
	    private readonly PushTypeFactory _pushTypeFactory;

	    public PushNotificationFirebaseListener()
	    {
		    AndroidPushTypeFactoryStrategy strategy = new AndroidPushTypeFactoryStrategy(FwMobileApiUtil.AuthenticationMobileApiV3Instance);
		    _pushTypeFactory = new PushTypeFactory(strategy);
	    }


		public override async void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            // Messages without data are ignored.
            if ((message.Data != null) && (message.Data.Any()))
            {

                // Parameter extract
                int pushType = Int32.Parse(message.Data["pushType"]);
                // Both keys are required: the indexer throws when a key is absent, and Int32.Parse
                // throws on a non-numeric pushType.
                string fwdata = message.Data["fwdata"];

                if (!MainApplication.IsActivityRunning)
                {
                    // The wake lock releases itself after 15000 ms, which is 15 seconds.
                    MainApplication.WakeLock.Acquire(15000L);
                }

                PushType receivedPush;
                
                if (message.Data.ContainsKey("notification_title"))
                {
	                // Once notification_title is present, notification_message, notification_sound
	                // and a numeric notification_critical must also be present.
	                NotificationObject notificationObject = new NotificationObject()
	                {
		                Title = message.Data["notification_title"],
		                Message = message.Data["notification_message"],
		                Sound = message.Data["notification_sound"],
						Critical = Int32.Parse(message.Data["notification_critical"])
	                };
					receivedPush = _pushTypeFactory.CreatePushType(pushType, fwdata, notificationObject);
                }
                else
                {
	                receivedPush = _pushTypeFactory.CreatePushType(pushType, fwdata);

					// MessageData verschicken
					Dictionary<string, string> appInsights = new Dictionary<string, string> { { "PushType", pushType.ToString() }, { "FWdata", fwdata }, { "DeviceId", FwSettings.DeviceID }, { "UserId", FwSettings.Username } };

					// Each payload key is added with a "messagedata_" prefix, so "fwdata" becomes
					// "messagedata_fwdata" and does not collide with the fixed keys above.
					foreach (var item in message.Data)
					{
						appInsights.Add("messagedata_" + item.Key, item.Value);
					}
					Analytics.TrackEvent("Push ohne Message", appInsights);
				}

	            bool appIsRunning = false;
				
	            // IAppState is queried only after Forms is initialised; otherwise the app counts
	            // as not running.
	            if (Xamarin.Forms.Forms.IsInitialized) // only true if the app can be accessed directly, don't question
	            {
		            appIsRunning = Xamarin.Forms.DependencyService.Get<IAppState>().IsRunning;
	            }
	            await receivedPush.RunNotification(appIsRunning);
            }

        }

        public override void OnNewToken(string newToken)
        {
            // To get the device's push token.
            base.OnNewToken(newToken);
			// Refreshed tokens are registered exactly like the first token from
			// AndroidPushNotification.Register.
			PushNotificationHandler.Listener.OnRegistered(newToken, FWmobile.Helper.PushContextDeviceType.Android);

        }
        
    }
}
