// Stand-in for Android.App: application, activities, services, notifications and pending intents on the stand-in device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : ContextWrapper
    {
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>
        /// Both arguments are ignored here, whereas in Xamarin.Android this constructor binds the
        /// managed object to its Java peer.
        /// </summary>
        public Application(IntPtr handle, Runtime.JniHandleOwnership transfer)
        {
        }

        public static Context Context => AndroidDevice.Current.App;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => _callbacks.Remove(callback);

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call) => _callbacks.ToList().ForEach(call);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    /// <summary>An activity; its base lifecycle calls tell the application's callbacks, as on Android.</summary>
    public class Activity : ContextWrapper
    {
        public enum LifecycleState
        {
            Created,
            Started,
            Resumed,
            Paused,
            Stopped,
            Destroyed,
        }

        public LifecycleState State { get; private set; }
        public Intent Intent { get; set; }
        public Application Application => Device.App;

        private void Move(LifecycleState state, Action<Application.IActivityLifecycleCallbacks> call)
        {
            State = state;
            Device.App.Dispatch(call);
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState) => Move(LifecycleState.Created, c => c.OnActivityCreated(this, savedInstanceState));

        protected internal virtual void OnStart() => Move(LifecycleState.Started, c => c.OnActivityStarted(this));

        protected internal virtual void OnResume() => Move(LifecycleState.Resumed, c => c.OnActivityResumed(this));

        protected internal virtual void OnPause() => Move(LifecycleState.Paused, c => c.OnActivityPaused(this));

        protected internal virtual void OnStop() => Move(LifecycleState.Stopped, c => c.OnActivityStopped(this));

        protected internal virtual void OnDestroy() => Move(LifecycleState.Destroyed, c => c.OnActivityDestroyed(this));

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults)
        {
        }

        public void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(intent, this, requestCode);
    }

    public class Service : ContextWrapper
    {
    }

    public enum NotificationImportance
    {
        Max = 5,
    }

    public enum NotificationVisibility
    {
        Public = 1,
    }

    public enum NotificationPriority
    {
        Max = 2,
    }

    public enum InterruptionFilter
    {
        All = 1,
        Priority = 2,
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 0x10,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool ShowBadge { get; private set; }
        public Net.Uri Sound { get; private set; }
        public Media.AudioAttributes AudioAttributes { get; private set; }
        public bool Lights { get; private set; }
        public bool Vibration { get; private set; }
        private bool _bypassDnd;

        public void SetShowBadge(bool show) => ShowBadge = show;

        public void SetSound(Net.Uri sound, Media.AudioAttributes attributes)
        {
            Sound = sound;
            AudioAttributes = attributes;
        }

        public void SetBypassDnd(bool bypass) => _bypassDnd = bypass;

        public bool CanBypassDnd() => _bypassDnd;

        public void EnableLights(bool lights) => Lights = lights;

        public void EnableVibration(bool vibration) => Vibration = vibration;

        public bool ShouldVibrate() => Vibration;

        public bool ShouldShowLights() => Lights;

        public override string ToString() => $"{Id} \"{Name}\" sound={Sound} bypassDnd={_bypassDnd} lights={Lights} vibration={Vibration}";
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string BigText { get; set; }
        public Net.Uri Sound { get; set; }
        public int Color { get; set; }
        public int SmallIcon { get; set; }
        public Graphics.Bitmap LargeIcon { get; set; }
        public int Priority { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public List<AndroidX.Core.App.NotificationCompat.Action> Actions { get; } = new List<AndroidX.Core.App.NotificationCompat.Action>();
        public NotificationFlags Flags { get; set; }

        public override string ToString() => $"[{ChannelId}] \"{Title}\": {BigText ?? Text} sound={Sound} color=#{Color:X8} flags={Flags}"
            + (Actions.Count > 0 ? " buttons: " + string.Join(", ", Actions.Select((a, i) => $"{i + 1}={a.Title}")) : "");
    }

    /// <summary>Keeps the device's channels and posted notifications.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private static AndroidDevice Device => AndroidDevice.Current;

        public bool IsNotificationPolicyAccessGranted => Device.NotificationPolicyAccess;

        public InterruptionFilter CurrentInterruptionFilter => Device.InterruptionFilter;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // A known id leaves the stored channel unchanged, whereas Android still updates the
            // channel's name.
            if (!Device.Channels.ContainsKey(channel.Id))
            {
                Device.Channels[channel.Id] = channel;
                Device.Show("channel created: " + channel);
            }
        }

        public NotificationChannel GetNotificationChannel(string id) => Device.Channels.GetValueOrDefault(id);

        /// <summary>
        /// Stores and shows the notification whatever its ChannelId, whereas Android 8 and later
        /// drop a notification whose channel does not exist.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            Device.Notifications[id] = notification;
            Device.Show($"notification {id} posted: {notification}");
        }

        public void Cancel(int id) => Device.Cancel(id);

        /// <summary>
        /// Sets the filter without checking policy access, whereas Android throws a
        /// SecurityException when notification policy access is not granted.
        /// </summary>
        public void SetInterruptionFilter(InterruptionFilter filter)
        {
            Device.InterruptionFilter = filter;
            Device.Show("interruption filter: " + filter);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
    }

    /// <summary>An intent that the device sends later for the app: it starts an activity or sends a broadcast.</summary>
    public class PendingIntent : Java.Lang.Object
    {
        private readonly Intent _intent;
        private readonly bool _broadcast;

        private PendingIntent(Intent intent, bool broadcast)
        {
            _intent = intent;
            _broadcast = broadcast;
        }

        /// <summary>
        /// The context, request code and flags are ignored, so each call gives a new object,
        /// whereas Android matches pending intents by intent and request code and may hand back an
        /// existing one.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, false);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent, true);

        public void Send()
        {
            if (_broadcast)
            {
                AndroidDevice.Current.SendBroadcast(_intent);
            }
            else
            {
                AndroidDevice.Current.StartActivity(_intent);
            }
        }

        public override string ToString() => (_broadcast ? "broadcast " : "activity ") + _intent;
    }

    /// <summary>Shows a time dialog on the device; the test or the person picks the time.</summary>
    public class TimePickerDialog : Java.Lang.Object
    {
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
        {
            Listener = listener;
            Hour = hourOfDay;
            Minute = minute;
            Is24HourView = is24HourView;
        }

        public IOnTimeSetListener Listener { get; }
        public int Hour { get; }
        public int Minute { get; }
        public bool Is24HourView { get; }
        public static List<TimePickerDialog> Shown { get; } = new List<TimePickerDialog>();

        /// <summary>
        /// Records the dialog in the static Shown list and prints a line instead of showing a
        /// dialog; a time reaches the app only when something calls the listener.
        /// </summary>
        public void Show()
        {
            Shown.Add(this);
            AndroidDevice.Current.Show($"time dialog {Hour:00}:{Minute:00} (24h: {Is24HourView})");
        }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(Widget.TimePicker view, int hourOfDay, int minute);
        }
    }
}
