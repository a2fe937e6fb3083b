/*
 * Manages files in the app's private internal files directory: deleting, checking, opening with
 * another app, and writing a stream in chunks with progress. Every path goes through GetFile,
 * which resolves a bare name against FilesDir. StoreFileAsync writes through OpenFileOutput, which
 * targets that same directory, so the files it stores are the ones the other methods find.
 */
using AndroidX.Core.Content;
using FWmobile.DependencyServices;
using Java.IO;
using Plugin.CurrentActivity;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(FWmobile.Droid.DependencyServices.LocalStorage))]


namespace FWmobile.Droid.DependencyServices
{
    public class LocalStorage : ILocalStorage
    {
        public void DeleteFile(string fileName)
        {
            using var file = GetFile(fileName);
            file.Delete();
        }

        public bool FileExists(string fileName)
        {
            using var file = GetFile(fileName);
            return file.Exists();
        }

        public void OpenFile(string fileName, string contentType)
        {
            using var file = GetFile(fileName);
            // The authority must match one declared for an AndroidX FileProvider in the app, or
            // GetUriForFile throws. A content URI is needed so another app can be granted access
            // to a file in private storage.
            var uri = FileProvider.GetUriForFile(MainApplication.AppContext,
                                                 $"{MainApplication.AppContext.PackageName}.fileprovider",
                                                 file);

            Android.Content.Intent viewIntent = new Android.Content.Intent(Android.Content.Intent.ActionView);
            viewIntent.SetDataAndType(uri, contentType);
            // Grants the app that handles the intent read access to this one content URI.
            viewIntent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
            Android.Content.Intent intentChosen = viewIntent;

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
            {
                // On API 19 and later the system chooser is shown, titled with the file name.
                intentChosen = Android.Content.Intent.CreateChooser(viewIntent, $"{fileName} öffnen");
            }

            CrossCurrentActivity.Current.Activity.StartActivity(intentChosen);
        }

        public async Task StoreFileAsync(Stream stream, long size, string fileName, IProgress<int>? progress, CancellationToken cancellationToken)
        {
            using var file = GetFile(fileName);

            long readCounter = 0;
            var bytesLeft = size;

            // Private mode replaces any existing file of the same name.
            using (Stream fileStream = MainApplication.AppContext.OpenFileOutput(fileName, Android.Content.FileCreationMode.Private))
            {
                // Read file content
                while (bytesLeft > 0)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    byte[] buffer = new byte[262144];
                    int bytesRead = await stream.ReadAsync(buffer, 0, 262144);
                    if (bytesRead == 0)
                    {
                        break;
                    }

                    await fileStream.WriteAsync(buffer, 0, bytesRead);

                    readCounter += bytesRead;
                    bytesLeft -= bytesRead;

                    // Percent compares bytes written against the announced size; for example,
                    // 262,144 of 1,000,000 bytes reports 26.
                    progress?.Report(System.Convert.ToInt32(readCounter * 100 / size));
                }
            }

            // Reports 100 after the loop in every non-throwing case, including size 0 or a stream
            // that ended early.
            progress?.Report(100);
        }

        private Java.IO.File GetFile(string fileName)
        {
            return new Java.IO.File(MainApplication.AppContext.FilesDir.AbsolutePath, fileName);
        }
    }
}
