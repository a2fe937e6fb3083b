using FWmobile.Helper;
using FWmobile.Push;
using Xamarin.Forms;

namespace FWmobile
{
    /// <summary>
    /// The shared app: a navigation page over an empty start page.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new ContentPage { Title = "FWportal" });
        }

        /// <summary>
        /// Registers for pushes and runs, once, the push that opened the app.
        /// </summary>
        protected override async void OnStart()
        {
            PushNotificationHandler.CrossPushNotification.Register();

            var push = FwSettings.PushToRunWhenActive;
            if (push != null)
            {
                FwSettings.PushToRunWhenActive = null;
                await push.RunNotificationOnceActiveApp();
            }
        }
    }
}
