using System.Threading.Tasks;
using FWmobile.API;
using FWmobile.DependencyServices;
using FWmobile.Helper;
using Xamarin.Forms;

namespace FWmobile.Push
{
    /// <summary>
    /// Registers the device for pushes; each platform sets its implementation at start.
    /// </summary>
    public interface IPushNotification
    {
        void Register();
    }

    /// <summary>
    /// What the platform hands to the shared code for pushes.
    /// </summary>
    public static class PushNotificationHandler
    {
        public static IPushNotification CrossPushNotification { get; set; }
        public static bool IsAndroid8OrHigher { get; set; }
        public static CrossPushNotificationListener Listener { get; } = new CrossPushNotificationListener();
    }

    /// <summary>
    /// Receives the device's push token and sends it to the server.
    /// </summary>
    public class CrossPushNotificationListener
    {
        public static bool IsAndroid { get; set; }
        public static IAppState CrossAppState { get; set; }
        public static IAndroidNotificationChannelSettings AndroidNotificationChannelSettings { get; set; }

        /// <summary>
        /// When the server can't be reached, the token is sent again at the next start.
        /// </summary>
        public async void OnRegistered(string token, PushContextDeviceType deviceType)
        {
            try
            {
                await FwMobileApiUtil.AuthenticationMobileApiV3Instance.RegisterPushToken(token, deviceType);
            }
            catch (System.Exception)
            {
            }
        }
    }

    /// <summary>
    /// Opens what a push points to inside the app.
    /// </summary>
    public static class PushNavigatorFactory
    {
        /// <summary>
        /// "alarmpush": shows the message, when there is one, and opens the alarm page of that id.
        /// </summary>
        public static async Task HandlePush(string kind, string id, string message)
        {
            if (kind == "alarmpush")
            {
                if (!string.IsNullOrEmpty(message))
                {
                    Dialogs.Alert(message);
                }
                await Application.Current.MainPage.Navigation.PushAsync(new ContentPage { Title = "Alarm " + id });
            }
        }
    }
}
