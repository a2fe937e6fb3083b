/*
 * Copies four raw sound resources into the public Ringtones directory. Each copy is registered in
 * the MediaStore as a notification, ringtone and alarm sound, so users can pick it for a channel.
 * CopyAsync starts every copy and returns one task covering all of them. CopyRawFileAsync skips
 * the work when the storage is not mounted, and a failure ends only that one file's copy.
 */
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Provider;
using Java.IO;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FWmobile.Droid
{
    public static class NotificationSounds
	{
		public static Task CopyAsync(Context context)
		{

			// Mkdir's result is ignored, so an existing directory does not stop the copies.
			var destination = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryRingtones);
			destination.Mkdir();

			var tasks = new List<Task>();

			// The title is only the MediaStore title; file names come from resource entry names.
			// The two "DME1" entries therefore get separate files, board_alarm.mp3 and
			// board_alarm_critical.mp3, with the same title.
			tasks.Add(CopyRawFileAsync(context, Resource.Raw.admin, "Info", ".wav", destination.AbsolutePath));
			tasks.Add(CopyRawFileAsync(context, Resource.Raw.board_alarm, "DME1", ".mp3", destination.AbsolutePath));
			tasks.Add(CopyRawFileAsync(context, Resource.Raw.board_alarm_critical, "DME1", ".mp3", destination.AbsolutePath));
			tasks.Add(CopyRawFileAsync(context, Resource.Raw.fire_alarm, "Standard Alarm", ".wav", destination.AbsolutePath));
			return Task.WhenAll(tasks);
		}

		public async static Task CopyRawFileAsync(Context context, int resourceId, string title, string extension, string destination)
		{
            // Some devices and some Android OS versions do not have an external storage
			if (Android.OS.Environment.GetExternalStorageState(new File(destination)).Equals(Android.OS.Environment.MediaMounted))
			{
				// For fire_alarm with ".wav" the file name is "fire_alarm.wav". FileOutputStream
				// replaces an existing file with that name.
				var fileName = context.Resources.GetResourceEntryName(resourceId) + extension;
				var outFile = new File(destination, fileName);
				try
				{
                    using (var stream = context.Resources.OpenRawResource(resourceId))
                    {
                        using (var outputStream = new FileOutputStream(outFile))
                        {
                            var buffer = new byte[1024];
                            int length = 0;
                            // Copies in 1024-byte chunks until a read returns no bytes.
                            while ((length = stream.Read(buffer)) > 0)
                            {
                                await outputStream.WriteAsync(buffer, 0, length);
                            }
                        }
                    }

                    var path = outFile.AbsolutePath;

                    var content = new ContentValues();
                    content.Put(MediaStore.MediaColumns.Data, path);
                    content.Put(MediaStore.MediaColumns.Title, title);
                    content.Put(MediaStore.MediaColumns.MimeType, "audio/mpeg");
                    content.Put(MediaStore.Audio.Media.InterfaceConsts.IsNotification, true);
                    content.Put(MediaStore.Audio.Media.InterfaceConsts.IsRingtone, true);
                    content.Put(MediaStore.Audio.Media.InterfaceConsts.IsAlarm, true);

                    var uri = MediaStore.Audio.Media.GetContentUriForPath(path);

                    // Remove from MediaStore if exists
                    context.ContentResolver.Delete(uri, MediaStore.MediaColumns.Data + "=?", new string[] { path });

                    var newUri = context.ContentResolver.Insert(uri, content);
                    // Scanning the new entry lets the media system list it as a selectable sound.
                    MediaScannerConnection.ScanFile(context, new string[] { newUri.ToString() }, new string[] { "audio/mpeg" }, null);

                }

				catch
				{
					// ignored
				}
				
			}
		}

	}
}
