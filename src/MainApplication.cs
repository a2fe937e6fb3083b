/*
 * Android application object that registers itself for activity lifecycle callbacks, keeps
 * CrossCurrentActivity pointing at the current activity, and tracks in two static flags whether
 * MainActivity is in front or paused. OnCreate stores the application context in AppContext, which
 * the lazily built Google API client and wake lock need, so those properties must be read only
 * after OnCreate. OnCreate also sets up push notification handling and registers a receiver for
 * alarm feedback broadcasts. OnTerminate releases the wake lock, disconnects and disposes the
 * client, and unregisters the callbacks.
 */
using System;

using Android.App;
using Android.Runtime;
using Android.Content;
using Android.OS;
using System.Threading;
using Android.Gms.Common.Apis;
using Android.Gms.Location.Places;
using Android.Gms.Location;
using FWmobile.Droid.DependencyServices;
using Plugin.CurrentActivity;

namespace FWmobile.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
          : base(handle, transfer)
        {
        }

        public const string GcmSenderId = "YOUR_GCM_SENDER_ID";
        public static Context AppContext;
        static GoogleApiClient _apiClient;
        static Android.OS.PowerManager.WakeLock _wakeLock;
        private AlarmFeedbackBroadcastReceiver receiver;

        public static bool IsActivityRunning { get; set; }
        public static bool IsActivityBackgrounded { get; set; }



        /// <summary>
        /// Built once, on first access, with the Places geo data and location services APIs; Build
        /// does not connect it, which is why OnTerminate checks IsConnected before disconnecting.
        /// </summary>
        public static GoogleApiClient GoogleApiClient
        {
            get
            {
                return LazyInitializer.EnsureInitialized(ref _apiClient,
                () =>
                {
                    return new GoogleApiClient.Builder(AppContext)
                     .AddApi(PlacesClass.GEO_DATA_API)
                     .AddApi(LocationServices.API)
                     .Build();
                });
            }
        }
        /// <summary>
        /// Created on first use but not acquired here; its flags make an acquire turn the screen on
        /// at full brightness.
        /// </summary>
        internal static Android.OS.PowerManager.WakeLock WakeLock
        {
            get
            {
                return LazyInitializer.EnsureInitialized(ref _wakeLock,
                () => ((Android.OS.PowerManager)AppContext.GetSystemService(PowerService)).NewWakeLock(
                                    WakeLockFlags.ScreenBright | WakeLockFlags.AcquireCausesWakeup,
                                    "MainApplication"));
            }
        }


        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            if (activity is MainActivity)
            {
                IsActivityRunning = false;
                IsActivityBackgrounded = false;
            }

        }

        /// <summary>
        /// IsActivityBackgrounded becomes true on pause and is cleared only by stop or destroy, so
        /// a pause followed by a resume leaves it true.
        /// </summary>
        public void OnActivityPaused(Activity activity)
        {
            if (activity is MainActivity)
            {
                IsActivityRunning = false;
                IsActivityBackgrounded = true;
            }
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
            if (activity is MainActivity)
            {
                IsActivityRunning = true;
            }
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        /// <summary>
        /// Unlike the other callbacks, this sets IsActivityRunning for any started activity, not
        /// only MainActivity.
        /// </summary>
        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
            IsActivityRunning = true;
        }

        public void OnActivityStopped(Activity activity)
        {
            if (activity is MainActivity)
            {
                IsActivityRunning = false;
                IsActivityBackgrounded = false;
            }
        }



        public override void OnCreate()
        {
          
            base.OnCreate();
            // The builder has no checks or penalties enabled, so this replaces any earlier VM
            // policy with one that reports nothing.
            StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());

            this.RegisterActivityLifecycleCallbacks(this);

            // Must come before anything reads GoogleApiClient or WakeLock, since both factories
            // use AppContext.
            AppContext = ApplicationContext;

            // INIT
            FWmobile.Push.CrossPushNotificationListener.IsAndroid = true;
            AndroidPushNotification.Init(AppContext);
            FWmobile.Push.CrossPushNotificationListener.CrossAppState = new AppState();

            receiver = new AlarmFeedbackBroadcastReceiver();
            // The field keeps the receiver reachable; only broadcasts with this exact action
            // string are delivered to it.
            RegisterReceiver(receiver, new IntentFilter("fwmobile.droid.alarmfeedback"));
        }
        public override void OnTerminate()
        {
            base.OnTerminate();
            // If the wake lock was never created the null-conditional yields null, the comparison
            // is false and nothing is released.
            if (_wakeLock?.IsHeld == true)
            {
                _wakeLock.Release();
            }

            if (_apiClient != null)
            {
                if (_apiClient.IsConnected)
                {
                    _apiClient.Disconnect();
                }
                // Disposed whether or not it was connected.
                _apiClient.Dispose();
            }
            this.UnregisterActivityLifecycleCallbacks(this);
        }

    }



}
