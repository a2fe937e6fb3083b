/*
 * Opens the system chooser for any image type with request code PickImageId, and returns the task
 * of a new TaskCompletionSource stored on MainActivity.Instance. That task finishes only when
 * something completes this source, and each call replaces the source from any earlier call.
 */
using Android.App;
using Android.Content;
using FWmobile.Helper;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(FWmobile.Droid.DependencyServices.PhotoPickerService))]

namespace FWmobile.Droid.DependencyServices
{
    public class PhotoPickerService : IPhotoPickerService
    {
        public Task<FileHelper?> GetImageAsync()
        {
            var intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            MainActivity.Instance.StartActivityForResult(Intent.CreateChooser(intent, "Auswählen"), MainActivity.PickImageId);
            MainActivity.Instance.PickImageTaskCompletionSource = new TaskCompletionSource<FileHelper?>();
            return MainActivity.Instance.PickImageTaskCompletionSource.Task;
        }
    }
}
