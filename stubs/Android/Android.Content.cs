// Stand-in for Android's contexts, intents and content resolver, backed by the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.StandIn;

namespace Android.Content
{
    /// <summary>The app's view of the device.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string AudioService = "audio";

        protected static AndroidDevice Device => AndroidDevice.Current;

        public string PackageName => Device.PackageName;
        public Res.Resources Resources => new Res.Resources();
        public ContentResolver ContentResolver => new ContentResolver();
        public PM.PackageManager PackageManager => new PM.PackageManager();
        public Context ApplicationContext => Device.App;
        public Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Device.DataDir, "files")).FullName);

        public object GetSystemService(string name) => name switch
        {
            NotificationService => new global::Android.App.NotificationManager(),
            PowerService => new global::Android.OS.PowerManager(),
            AudioService => new global::Android.Media.AudioManager(),
            _ => null,
        };

        public string GetString(int resId) => Device.ResourceString(resId);

        /// <summary>
        /// The mode is not read, so the file is always created or truncated, whereas Android
        /// appends when given MODE_APPEND.
        /// </summary>
        public Stream OpenFileOutput(string name, FileCreationMode mode) => File.Create(Path.Combine(FilesDir.AbsolutePath, name));

        public virtual void StartActivity(Intent intent) => Device.StartActivity(intent);

        public void SendBroadcast(Intent intent) => Device.SendBroadcast(intent);

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.Receivers.Add((receiver, filter));
            Device.Show("receiver registered: " + string.Join(", ", filter.Actions));
            // Always returns null, whereas Android returns the current sticky intent that matches
            // the filter, if there is one.
            return null;
        }
    }

    public class ContextWrapper : Context
    {
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        SingleTop = 0x20000000,
        ClearTop = 0x4000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, global::Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; private set; }
        public global::Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public Type Component { get; set; }
        public ActivityFlags Flags { get; private set; }
        public global::Android.OS.Bundle Extras { get; private set; }

        public Intent PutExtra(string name, object value)
        {
            Extras ??= new global::Android.OS.Bundle();
            Extras.Values[name] = value;
            return this;
        }

        public Intent PutExtras(global::Android.OS.Bundle extras)
        {
            foreach (var item in extras.Values)
            {
                PutExtra(item.Key, item.Value);
            }
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => Extras?.Values.TryGetValue(name, out var v) == true && v is int i ? i : defaultValue;

        public string GetStringExtra(string name) => Extras?.Values.TryGetValue(name, out var v) == true ? v as string : null;

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetDataAndType(global::Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra("android.intent.extra.INTENT", target).PutExtra("android.intent.extra.TITLE", title);

        public override string ToString() => string.Join(" ", new[] { Action, Data?.ToString(), Type, Flags != 0 ? Flags.ToString() : null }.Where(s => s != null))
            + (Extras == null ? "" : " {" + string.Join(", ", Extras.Values.Select(e => e.Key + "=" + e.Value)) + "}");
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Actions.Add(action);
        }

        public List<string> Actions { get; } = new List<string>();
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);

        /// <summary>The device keeps no process to end, so a broadcast needs nothing to stay alive.</summary>
        public PendingResult GoAsync() => new PendingResult();

        public class PendingResult : Java.Lang.Object
        {
            /// <summary>
            /// Does nothing here; on Android it finishes the broadcast that GoAsync began.
            /// </summary>
            public void Finish()
            {
            }
        }
    }

    public class ContentValues : Java.Lang.Object
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void Put(string key, string value) => Values[key] = value;

        public void Put(string key, bool value) => Values[key] = value;
    }

    /// <summary>Reads content URIs and keeps the device's media store.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        private static AndroidDevice Device => AndroidDevice.Current;

        /// <summary>
        /// Only URIs listed in the device's ContentFiles open; any other gives a
        /// KeyNotFoundException, where Android throws FileNotFoundException.
        /// </summary>
        public Stream OpenInputStream(global::Android.Net.Uri uri) => File.OpenRead(Device.ContentFiles[uri.ToString()]);

        /// <summary>
        /// The type comes from the URI's extension and falls back to application/octet-stream,
        /// whereas Android asks the provider and returns null for an unknown type.
        /// </summary>
        public string GetType(global::Android.Net.Uri uri) => Path.GetExtension(uri.ToString()).ToLowerInvariant() switch
        {
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            _ => "application/octet-stream",
        };

        /// <summary>Deletes the rows whose column equals the argument ("column=?").</summary>
        public int Delete(global::Android.Net.Uri uri, string where, string[] args)
        {
            // Only a single column=? test is understood, and only the first argument is used and
            // the URI is ignored; Android passes the whole selection to the provider.
            var column = where.Split('=')[0];
            return Device.MediaStore.RemoveAll(row => Equals(row.Values.GetValueOrDefault(column), args[0]));
        }

        public global::Android.Net.Uri Insert(global::Android.Net.Uri uri, ContentValues values)
        {
            Device.MediaStore.Add(values);
            // Throws when the values lack title or _data, which Android does not require; the row
            // has already been added by then.
            Device.Show($"media store: {values.Values["title"]} at {values.Values["_data"]}");
            return global::Android.Net.Uri.Parse(uri + "/" + Device.MediaStore.Count);
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>Resources of the installed app, read from its Resources folder.</summary>
    public class Resources : Java.Lang.Object
    {
        public string GetString(int id) => AndroidDevice.Current.ResourceString(id);

        public string GetResourceEntryName(int id) => AndroidDevice.Current.Resource(id).Name;

        public Stream OpenRawResource(int id)
        {
            var (type, name) = AndroidDevice.Current.Resource(id);
            return File.OpenRead(AndroidDevice.Current.ResourceFile(type, name) ?? throw new NotFoundException(name));
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long FirstInstallTime { get; set; }
        public long LastUpdateTime { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public bool Enabled { get; set; }
    }

    /// <summary>Knows the installed app and the other packages that the device holds.</summary>
    public class PackageManager : Java.Lang.Object
    {
        private static AndroidDevice Device => AndroidDevice.Current;

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName == Device.PackageName)
            {
                return new PackageInfo { VersionName = Device.VersionName, VersionCode = Device.VersionCode, FirstInstallTime = Device.InstallTime, LastUpdateTime = Device.InstallTime };
            }
            return Device.Packages.TryGetValue(packageName, out var p) ? new PackageInfo { VersionCode = p.VersionCode } : throw new NameNotFoundException(packageName);
        }

        public ApplicationInfo GetApplicationInfo(string packageName, int flags) => new ApplicationInfo
        {
            Enabled = packageName == Device.PackageName || (Device.Packages.TryGetValue(packageName, out var p) ? p.Enabled : throw new NameNotFoundException(packageName))
        };

        /// <summary>
        /// Null for every package but the app itself, even those listed in Packages, whereas
        /// Android gives a launch intent for any installed package that has one.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName) => packageName == Device.PackageName ? Device.LaunchIntent() : null;

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
