// Stand-in for an Android device: it installs the app, runs its main thread and keeps what a person would see.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;

namespace Android.StandIn
{
    /// <summary>
    /// The device that the app runs on. One device is current at a time; every stand-in reads and changes its state.
    /// Lifecycle calls, broadcasts and deliveries run one after another on its main thread.
    /// </summary>
    public class AndroidDevice
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private readonly BlockingCollection<System.Action> _queue = new BlockingCollection<System.Action>();
        private readonly Dictionary<System.Threading.Timer, System.Action> _timers = new Dictionary<System.Threading.Timer, System.Action>();
        private readonly Dictionary<int, (string Type, string Name)> _resources = new Dictionary<int, (string, string)>();
        private readonly Thread _mainThread;
        private int _busy;
        private global::Firebase.Messaging.FirebaseMessagingService _messagingService;

        public static AndroidDevice Current { get; private set; }

        /// <summary>Raised for every line that the device shows.</summary>
        public event Action<string> Shown;

        public int SdkInt { get; set; } = 33;
        public string BaseDir { get; }
        public string DataDir { get; }
        public XElement Manifest { get; }
        public Assembly AppAssembly { get; }
        public string PackageName { get; }
        public string VersionName { get; }
        public int VersionCode { get; }
        public long InstallTime { get; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public string Token { get; private set; } = Guid.NewGuid().ToString("N");
        public Application App { get; private set; }
        public List<Activity> Activities { get; } = new List<Activity>();
        public Activity Top => Activities.LastOrDefault();
        public Dictionary<string, NotificationChannel> Channels { get; } = new Dictionary<string, NotificationChannel>();
        public SortedDictionary<int, Notification> Notifications { get; } = new SortedDictionary<int, Notification>();
        public List<Intent> ExternalIntents { get; } = new List<Intent>();
        public List<string> Dialogs { get; } = new List<string>();
        public List<KeyValuePair<string, IDictionary<string, string>>> Events { get; } = new List<KeyValuePair<string, IDictionary<string, string>>>();
        public List<Exception> Crashes { get; } = new List<Exception>();
        public List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers { get; } = new List<(BroadcastReceiver, IntentFilter)>();
        public Dictionary<Media.Stream, int> Volumes { get; } = new Dictionary<Media.Stream, int> { [Media.Stream.Notification] = 3, [Media.Stream.Ring] = 4 };
        public int MaxVolume { get; set; } = 7;
        public DateTime WakeLockUntil { get; set; }
        public InterruptionFilter InterruptionFilter { get; set; } = InterruptionFilter.Priority;
        public bool NotificationPolicyAccess { get; set; }
        public object VmPolicy { get; set; }
        public string Theme { get; set; } = "light";
        /// <summary>Other apps on the device: package name, version code, enabled.</summary>
        public Dictionary<string, (int VersionCode, bool Enabled)> Packages { get; } = new Dictionary<string, (int, bool)>();
        public Locations.Location Location { get; set; }
        public List<(string Id, string Name, LatLng Position)> Places { get; } = new List<(string, string, LatLng)>();
        public bool ExternalStorageMounted { get; set; } = true;
        public List<ContentValues> MediaStore { get; } = new List<ContentValues>();
        /// <summary>Files behind content:// URIs.</summary>
        public Dictionary<string, string> ContentFiles { get; } = new Dictionary<string, string>();
        public (Activity Activity, int RequestCode, Intent Intent)? PendingResult { get; set; }

        private AndroidDevice(Assembly appAssembly, string baseDir)
        {
            AppAssembly = appAssembly;
            BaseDir = baseDir;
            DataDir = Directory.CreateTempSubdirectory("device").FullName;
            Manifest = XElement.Load(Path.Combine(baseDir, "Properties", "AndroidManifest.xml"));
            PackageName = (string)Manifest.Attribute("package");
            VersionName = (string)Manifest.Attribute(AndroidNs + "versionName");
            VersionCode = (int)Manifest.Attribute(AndroidNs + "versionCode");
            var resource = appAssembly.GetCustomAttribute<Runtime.ResourceDesignerAttribute>();
            foreach (var type in appAssembly.GetType(resource.FullName).GetNestedTypes())
            {
                foreach (var field in type.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    _resources[(int)field.GetValue(null)] = (type.Name.ToLowerInvariant(), field.Name);
                }
            }
            _mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _mainThread.Start();
        }

        /// <summary>
        /// Installs the app of the given assembly, creates its application class and starts its launcher activity.
        /// </summary>
        public static AndroidDevice Boot(Assembly appAssembly, string baseDir = null, Action<AndroidDevice> setup = null)
        {
            var device = new AndroidDevice(appAssembly, baseDir ?? AppContext.BaseDirectory);
            setup?.Invoke(device);
            Current = device;
            device.Show($"installed {device.PackageName} {device.VersionName} ({device.VersionCode})");
            device.Post(() =>
            {
                var type = appAssembly.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                device.App = (Application)Activator.CreateInstance(type, IntPtr.Zero, Runtime.JniHandleOwnership.DoNotTransfer);
                device.App.OnCreate();
                device.StartActivity(device.LaunchIntent());
            });
            return device;
        }

        public bool IsMainThread => Thread.CurrentThread == _mainThread;

        public void Show(string line) => Shown?.Invoke(line);

        /// <summary>Queues work on the main thread.</summary>
        public void Post(System.Action action)
        {
            Interlocked.Increment(ref _busy);
            _queue.Add(action);
        }

        /// <summary>
        /// Waits until the main thread has nothing to do, no handler is still awaiting and no work waits for the thread pool.
        /// </summary>
        public void WaitIdle(int timeoutMs = 15000)
        {
            var quietSince = DateTime.UtcNow;
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow - quietSince < TimeSpan.FromMilliseconds(150))
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("the device did not become idle");
                }
                Thread.Sleep(10);
                if (Volatile.Read(ref _busy) != 0 || ThreadPool.PendingWorkItemCount != 0)
                {
                    quietSince = DateTime.UtcNow;
                }
            }
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // The exception is recorded and the loop goes on with the next work item,
                    // whereas on Android an uncaught exception ends the app's process.
                    Crashes.Add(ex);
                    Show("crash: " + ex.GetBaseException().Message);
                }
                Interlocked.Decrement(ref _busy);
            }
        }

        /// <summary>Runs the callback after the interval, again while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            System.Threading.Timer timer = null;
            System.Action run = () =>
            {
                lock (_timers)
                {
                    if (!_timers.Remove(timer))
                    {
                        return;
                    }
                }
                timer.Dispose();
                Post(() =>
                {
                    if (callback())
                    {
                        StartTimer(interval, callback);
                    }
                });
            };
            lock (_timers)
            {
                timer = new System.Threading.Timer(_ => run(), null, Timeout.Infinite, Timeout.Infinite);
                _timers[timer] = run;
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Lets the time of every pending timer pass now.</summary>
        public void FireTimers()
        {
            List<System.Action> due;
            lock (_timers)
            {
                due = _timers.Values.ToList();
            }
            due.ForEach(run => run());
        }

        public (string Type, string Name) Resource(int id) => _resources.TryGetValue(id, out var entry)
            ? entry
            : throw new Content.Res.Resources.NotFoundException("resource 0x" + id.ToString("x"));

        /// <summary>The file of a resource under Resources/, or null when none is there.</summary>
        public string ResourceFile(string type, string name) => Directory.GetFiles(Path.Combine(BaseDir, "Resources", type), name + ".*").FirstOrDefault();

        public string ResourceString(int id)
        {
            var name = Resource(id).Name;
            return XElement.Load(Path.Combine(BaseDir, "Resources", "values", "strings.xml"))
                .Elements("string").Single(e => (string)e.Attribute("name") == name).Value;
        }

        public Intent LaunchIntent() => new Intent(Intent.ActionMain)
        {
            Component = AppAssembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
        };

        /// <summary>
        /// Starts an activity of the app, or hands the intent to another app (maps, settings, a chooser).
        /// </summary>
        public void StartActivity(Intent intent, Activity forResult = null, int requestCode = -1)
        {
            // Any intent without a component counts as going to another app, so implicit intents
            // that the app's own filters would match never reach its activities.
            if (intent.Component == null)
            {
                ExternalIntents.Add(intent);
                if (forResult != null)
                {
                    PendingResult = (forResult, requestCode, intent);
                }
                Show("intent to another app: " + intent);
                return;
            }
            Post(() =>
            {
                var top = Top;
                if (top != null && top.GetType() == intent.Component && (intent.Flags & ActivityFlags.SingleTop) != 0)
                {
                    // The activity is not paused and resumed around this call, as Android does for
                    // a resumed single-top activity.
                    top.OnNewIntent(intent);
                    return;
                }
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                Pause(top);
                Activities.Add(activity);
                Show("activity started: " + intent.Component.Name);
                activity.OnCreate(null);
                activity.OnStart();
                activity.OnResume();
                if (top != null)
                {
                    Stop(top);
                    if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    {
                        Activities.Remove(top);
                        top.OnDestroy();
                    }
                }
            });
        }

        private void Pause(Activity activity)
        {
            if (activity?.State == Activity.LifecycleState.Resumed)
            {
                activity.OnPause();
            }
        }

        private void Stop(Activity activity)
        {
            if (activity?.State == Activity.LifecycleState.Paused)
            {
                activity.OnStop();
            }
        }

        /// <summary>The user presses home: the top activity is paused and stopped.</summary>
        public void Home() => Post(() =>
        {
            Pause(Top);
            Stop(Top);
            Show("home screen");
        });

        /// <summary>The user opens the app again from the recent apps.</summary>
        public void Open() => Post(() =>
        {
            if (Top?.State == Activity.LifecycleState.Stopped)
            {
                Top.OnStart();
                Top.OnResume();
                Show("activity resumed: " + Top.GetType().Name);
            }
        });

        /// <summary>Sends a broadcast to every receiver that the app registered for its action.</summary>
        public void SendBroadcast(Intent intent) => Post(() =>
        {
            foreach (var (receiver, _) in Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList())
            {
                receiver.OnReceive(App, intent);
            }
        });

        /// <summary>Firebase delivers a data message to the app's messaging service.</summary>
        public void DeliverMessage(IDictionary<string, string> data) => Post(() => MessagingService().OnMessageReceived(new global::Firebase.Messaging.RemoteMessage(data)));

        /// <summary>Firebase rotates the token of this install.</summary>
        public void NewToken() => Post(() =>
        {
            Token = Guid.NewGuid().ToString("N");
            MessagingService().OnNewToken(Token);
        });

        private global::Firebase.Messaging.FirebaseMessagingService MessagingService()
        {
            if (_messagingService == null)
            {
                var type = AppAssembly.GetTypes().Single(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
                _messagingService = (global::Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type);
            }
            return _messagingService;
        }

        /// <summary>The user taps a posted notification.</summary>
        public void Tap(int id) => Post(() =>
        {
            var notification = Notifications[id];
            Show($"notification {id} tapped");
            if ((notification.Flags & NotificationFlags.AutoCancel) != 0)
            {
                Cancel(id);
            }
            notification.ContentIntent?.Send();
        });

        /// <summary>The user presses a button (counted from 1) of a posted notification.</summary>
        public void Press(int id, int button) => Post(() =>
        {
            var action = Notifications[id].Actions[button - 1];
            Show($"notification {id}: \"{action.Title}\" pressed");
            action.ActionIntent.Send();
        });

        public void Cancel(int id)
        {
            if (Notifications.Remove(id))
            {
                Show($"notification {id} removed");
            }
        }

        /// <summary>The user answers a permission request.</summary>
        public void PermissionResult(int requestCode, string permission, bool granted) => Post(() =>
            Top.OnRequestPermissionsResult(requestCode, new[] { permission }, new[] { granted ? Content.PM.Permission.Granted : Content.PM.Permission.Denied }));

        /// <summary>A new intent, such as a discovered NFC tag, reaches the top activity.</summary>
        public void NewIntent(Intent intent) => Post(() => Top.OnNewIntent(intent));

        /// <summary>
        /// Returns the result of the activity that the app started for a result; a null file is a cancelled pick.
        /// </summary>
        public void ReturnResult(string file) => Post(() =>
        {
            var (activity, requestCode, _) = PendingResult.Value;
            PendingResult = null;
            Intent data = null;
            if (file != null)
            {
                var uri = "content://com.android.providers.media.documents/document/" + Path.GetFileName(file);
                ContentFiles[uri] = file;
                data = new Intent { Data = Net.Uri.Parse(uri) };
            }
            // The activity is not paused or resumed around this call, whereas on Android the
            // result arrives just before onResume.
            activity.OnActivityResult(requestCode, file != null ? Result.Ok : Result.Canceled, data);
        });

        private class MainThreadContext : SynchronizationContext
        {
            private readonly AndroidDevice _device;

            public MainThreadContext(AndroidDevice device)
            {
                _device = device;
            }

            public override void Post(SendOrPostCallback d, object state) => _device.Post(() => d(state));

            public override void OperationStarted() => Interlocked.Increment(ref _device._busy);

            public override void OperationCompleted() => Interlocked.Decrement(ref _device._busy);
        }
    }
}
