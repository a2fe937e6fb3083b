/*
 * Hosts the Xamarin.Forms app. OnCreate initialises Forms, Essentials and the UI, map, barcode and
 * NFC libraries, starts copying the alert sounds, and gives the channel-settings service this
 * activity as its context. It turns pushType and fwdata extras into a pending push in
 * FwSettings.PushToRunWhenActive, sets Instance, and then loads App. The other overrides forward
 * events: new intents and resumes go to the NFC plugin, permission results go to two permission
 * handlers, and image-picker results complete PickImageTaskCompletionSource.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using FFImageLoading.Forms.Platform;
using FWmobile.API;
using FWmobile.DependencyServices;
using FWmobile.Droid.PushTypes;
using FWmobile.Helper;
using FWmobile.Push;
using FWmobile.Push.PushTypes;
using Microsoft.AppCenter.Analytics;
using Plugin.NFC;
using Plugin.Permissions;
using Syncfusion.XForms.Android.PopupLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Net.Mobile.Android;
using ZXing.Net.Mobile.Forms.Android;

namespace FWmobile.Droid
{
    [Activity(Label = "FWportal", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Fwtheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        #region Creation

        /// <summary>
        /// Creation of the application
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Forms must be initialised before the renderers below and before LoadApplication.
            Forms.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            CachedImageRenderer.Init(true);
            Xamarin.FormsMaps.Init(this, bundle);

            UserDialogs.Init(() => this);

            SfPopupLayoutRenderer.Init();

            MobileBarcodeScanner.Initialize(Application);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            CrossNFC.Init(this);

            // Copies the alert sounds to the Ringtones folder, so the user can pick them as channel sounds.
            NotificationSounds.CopyAsync(this);

            // The shared service keeps this activity as its context, so later channel-settings
            // screens start from it.
            CrossPushNotificationListener.AndroidNotificationChannelSettings =
                new AndroidNotificationChannelSettings()
                {
                    _context = this
                };

            if (Intent.Extras != null)
            {
                // pushType reads as -1 when missing, so only a non-negative type creates a push;
                // fwdata may be null.
                int pushType = Intent.GetIntExtra("pushType", -1);
                string fwdata = Intent.GetStringExtra("fwdata");

                if (pushType > -1)
                {
                    // The push is only stored here to run once the app is active. It gets no
                    // NotificationObject, unlike pushes that arrive through Firebase messages.
                    FwSettings.PushToRunWhenActive = new PushTypeFactory(new AndroidPushTypeFactoryStrategy(FwMobileApiUtil.AuthenticationMobileApiV3Instance)).CreatePushType(pushType, fwdata, null);
                }
            }

            // Instance is set before LoadApplication, so code run while App loads can already
            // reach this activity.
            Instance = this;
            LoadApplication(new App());

        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CrossNFC.OnNewIntent(intent);
        }

        #endregion Creation

        #region Permission

        /// <summary>
        /// The result goes to the base class, PermissionsHandler and Plugin.Permissions in that
        /// order, so each of them sees every request code.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            
        }
        #endregion Permission


        #region NFC
        protected override void OnResume()
        {
            base.OnResume();
            CrossNFC.OnResume();
        }

        /// <summary>
        /// Vergabe des PickImageId.
        /// </summary>
        public static readonly int PickImageId = 1000;

        /// <summary>
        /// Übergabe aus dem App Context zur MainActivity.
        /// </summary>
        public TaskCompletionSource<FileHelper> PickImageTaskCompletionSource { set; get; }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);

            // Only results with request code PickImageId (1000) are handled.
            // PickImageTaskCompletionSource must be set, and not yet completed, before the picker
            // starts, because SetResult throws otherwise.
            if (requestCode == PickImageId)
            {
                if ((resultCode == Result.Ok) && (intent != null))
                {
                    Android.Net.Uri uri = intent.Data;
                    // The stream is not disposed here; it is handed over open inside the
                    // FileHelper.
                    Stream stream = ContentResolver.OpenInputStream(uri);
                    
                    // Dateizeit setzen
                    string currentDateTime = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                    // The name is "Bild - " followed by the current local time in day.month.year
                    // hours:minutes:seconds format.
                    string name = "Bild - " + currentDateTime;

                    // The MIME type comes from the content resolver for the picked URI.
                    PickImageTaskCompletionSource.SetResult(new FileHelper(name, this.ContentResolver.GetType(uri), stream));
                }
                else
                {
                    // Cancelled picks and results without data complete the task with null.
                    PickImageTaskCompletionSource.SetResult(null);
                }
            }
        }

        /// <summary>
        /// Get the current Activity instance.
        /// </summary>
        public static MainActivity Instance { get; private set; }
        #endregion NFC
    }
}
