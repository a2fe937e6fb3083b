/*
 * A splash launcher activity that starts MainActivity from a background task. It forwards any
 * extras from its own intent, such as push data, to MainActivity. NoHistory keeps the activity out
 * of the back stack once it is left.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using System.Threading.Tasks;

namespace FWmobile.Droid
{
    [Activity(Label = "FWportal", Icon = "@mipmap/ic_launcher", Theme = "@style/Splash", MainLauncher = true, NoHistory = true)]
    public class LauncherActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Task.Run(() =>
            {
                StartFWmobile();
            });
        }

        /// <summary>
        /// Start the FWmobile.
        /// </summary>
        private void StartFWmobile()
        {
            Intent startActivityIntent = new Intent(Android.App.Application.Context, typeof(MainActivity));

            // Extras are absent on a plain launcher start, so they are copied only when present.
            if (Intent.Extras != null)
            {
                startActivityIntent.PutExtras(Intent.Extras);
            }

            StartActivity(startActivityIntent);
        }
    }
}
