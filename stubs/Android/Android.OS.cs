// Stand-in for Android's OS, media, storage, graphics and runtime classes that the app calls, backed by the stand-in device.
using System;
using System.Collections.Generic;
using System.IO;
using Android.StandIn;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
    }

    public enum BuildVersionCodes
    {
        IceCreamSandwichMr1 = 15,
        JellyBean = 16,
        Kitkat = 19,
        M = 23,
        O = 26,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)AndroidDevice.Current.SdkInt;
        }
    }

    public static class StrictMode
    {
        public static void SetVmPolicy(VmPolicy policy) => AndroidDevice.Current.VmPolicy = policy;

        public class VmPolicy : Java.Lang.Object
        {
            public class Builder : Java.Lang.Object
            {
                /// <summary>
                /// The builder keeps no settings, so every policy it builds is empty.
                /// </summary>
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        ScreenBright = 0xa,
        AcquireCausesWakeup = 0x10000000,
    }

    public class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag) => new WakeLock { Flags = flags, Tag = tag };

        /// <summary>The device's wake lock; it is held until its timeout passes.</summary>
        public class WakeLock : Java.Lang.Object
        {
            public WakeLockFlags Flags { get; set; }
            public string Tag { get; set; }
            /// <summary>
            /// The held state belongs to the device, so all WakeLock objects share it, whereas
            /// Android tracks each lock on its own.
            /// </summary>
            public bool IsHeld => DateTime.UtcNow < AndroidDevice.Current.WakeLockUntil;

            public void Acquire(long timeout)
            {
                AndroidDevice.Current.WakeLockUntil = DateTime.UtcNow.AddMilliseconds(timeout);
                AndroidDevice.Current.Show($"wake lock {Tag} ({Flags}) acquired for {timeout} ms");
            }

            /// <summary>
            /// Clears the device's lock, which ends the hold for every WakeLock object and not only
            /// this one.
            /// </summary>
            public void Release() => AndroidDevice.Current.WakeLockUntil = DateTime.MinValue;
        }
    }

    public static class Environment
    {
        public const string DirectoryRingtones = "Ringtones";
        public const string MediaMounted = "mounted";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(AndroidDevice.Current.DataDir, "sdcard", type));

        /// <summary>
        /// The path is ignored, and the answer comes only from the device's ExternalStorageMounted
        /// setting.
        /// </summary>
        public static string GetExternalStorageState(Java.IO.File path) => AndroidDevice.Current.ExternalStorageMounted ? MediaMounted : "unmounted";
    }
}

namespace Android.Media
{
    public enum Stream
    {
        Ring = 2,
        Notification = 5,
    }

    public enum AudioUsageKind
    {
        Notification = 5,
    }

    [Flags]
    public enum VolumeNotificationFlags
    {
        PlaySound = 4,
    }

    public enum RingtoneType
    {
        Notification = 2,
        Alarm = 4,
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public AudioUsageKind Usage { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private AudioUsageKind _usage;

            public Builder SetUsage(AudioUsageKind usage)
            {
                _usage = usage;
                return this;
            }

            public AudioAttributes Build() => new AudioAttributes { Usage = _usage };
        }
    }

    public class AudioManager : Java.Lang.Object
    {
        public int GetStreamVolume(Stream stream) => AndroidDevice.Current.Volumes.GetValueOrDefault(stream);

        /// <summary>
        /// The stream is ignored, so every stream has the same maximum here.
        /// </summary>
        public int GetStreamMaxVolume(Stream stream) => AndroidDevice.Current.MaxVolume;

        public void SetStreamVolume(Stream stream, int index, VolumeNotificationFlags flags)
        {
            AndroidDevice.Current.Volumes[stream] = index;
            AndroidDevice.Current.Show($"volume {stream}: {index}");
        }
    }

    public static class RingtoneManager
    {
        public static Net.Uri GetDefaultUri(RingtoneType type) => Net.Uri.Parse(type == RingtoneType.Alarm ? "content://settings/system/alarm_alert" : "content://settings/system/notification_sound");
    }

    public static class MediaScannerConnection
    {
        /// <summary>
        /// Nothing is scanned and the callback is never called, whereas Android reports each
        /// scanned file to it.
        /// </summary>
        public static void ScanFile(Content.Context context, string[] paths, string[] mimeTypes, object callback) => AndroidDevice.Current.Show("media scan: " + string.Join(", ", paths));
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _uri;

        private Uri(string uri)
        {
            _uri = uri;
        }

        public static Uri Parse(string uri) => new Uri(uri);

        public override string ToString() => _uri;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionChannelNotificationSettings = "android.settings.CHANNEL_NOTIFICATION_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";
        public const string ExtraChannelId = "android.provider.extra.CHANNEL_ID";
    }

    public static class MediaStore
    {
        public static class MediaColumns
        {
            public const string Data = "_data";
            public const string Title = "title";
            public const string MimeType = "mime_type";
        }

        public static class Audio
        {
            public static class Media
            {
                /// <summary>
                /// The path is ignored and the external URI always comes back, whereas Android
                /// gives the internal one for paths outside external storage.
                /// </summary>
                public static Net.Uri GetContentUriForPath(string path) => Net.Uri.Parse("content://media/external/audio/media");

                public static class InterfaceConsts
                {
                    public const string IsNotification = "is_notification";
                    public const string IsRingtone = "is_ringtone";
                    public const string IsAlarm = "is_alarm";
                }
            }
        }
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }

        public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xff000000) | (red << 16) | (green << 8) | blue);

        public int ToArgb() => Argb;

        public float GetHue()
        {
            var color = System.Drawing.Color.FromArgb(Argb);
            return color.GetHue();
        }

        public override string ToString() => "#" + Argb.ToString("X8");
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            DstOver = 4,
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(string source)
        {
            Source = source;
        }

        public string Source { get; }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Content.Res.Resources resources, int id) => new Bitmap(AndroidDevice.Current.Resource(id).Name);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Color? ColorFilter { get; private set; }

        /// <summary>
        /// The mode is ignored; only the color is kept.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = color;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>The ids are the ones the app was built with; nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string message)
        {
            AndroidDevice.Current.Show($"D/{tag}: {message}");
            // Always 0, whereas Android returns the number of bytes written.
            return 0;
        }
    }
}

namespace Java.Lang
{
    /// <summary>Base of the Java-backed classes.</summary>
    public class Object : IDisposable
    {
        private string _string;

        public static implicit operator Object(string value) => new Object { _string = value };

        public static explicit operator string(Object value) => value?._string ?? value?.ToString();

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = Path.GetFullPath(path);
        }

        public File(string parent, string child) : this(Path.Combine(parent, child))
        {
        }

        public string AbsolutePath { get; }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        /// <summary>
        /// Missing parent folders are created too, as Java's mkdirs does; Java's mkdir returns
        /// false when the parent is missing.
        /// </summary>
        public bool Mkdir()
        {
            var existed = Exists();
            Directory.CreateDirectory(AbsolutePath);
            return !existed;
        }

        /// <summary>
        /// Only files are handled here, whereas Java's delete also removes an empty directory.
        /// </summary>
        public bool Delete()
        {
            var existed = System.IO.File.Exists(AbsolutePath);
            System.IO.File.Delete(AbsolutePath);
            return existed;
        }
    }

    public class FileOutputStream : FileStream
    {
        public FileOutputStream(File file) : base(file.AbsolutePath, FileMode.Create)
        {
            Android.StandIn.AndroidDevice.Current.Show("file written: " + file.AbsolutePath);
        }
    }
}
