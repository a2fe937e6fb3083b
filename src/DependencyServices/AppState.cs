/*
 * Reports whether the app is in the background or running by reading two static flags kept by
 * MainApplication, fresh on every read.
 */
using FWmobile.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(FWmobile.Droid.DependencyServices.AppState))]

namespace FWmobile.Droid.DependencyServices
{
    public class AppState : IAppState
    {
        public bool IsBackground => MainApplication.IsActivityBackgrounded;
        public bool IsRunning => MainApplication.IsActivityRunning;
    }
}
