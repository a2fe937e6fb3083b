/*
 * Reads the version name, first-install time and last-update time of the app's own package from
 * PackageManager, through the activity Plugin.CurrentActivity holds as current. Each property
 * makes its own GetPackageInfo call on every read, so nothing is cached and each needs a current
 * activity at the moment it is read.
 */
using FWmobile.DependencyServices;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(FWmobile.Droid.DependencyServices.AppVersion))]

namespace FWmobile.Droid.DependencyServices
{
    public class AppVersion : IAppVersion
    {
        public string CurrentAppVersion => CrossCurrentActivity.Current.Activity.PackageManager
                                                                .GetPackageInfo(CrossCurrentActivity.Current.Activity.PackageName, 0).VersionName;

        public long InstallationTime => CrossCurrentActivity.Current.Activity.PackageManager
                                                            .GetPackageInfo(CrossCurrentActivity.Current.Activity.PackageName, 0).FirstInstallTime;

        public long LastUpdateTime => CrossCurrentActivity.Current.Activity.PackageManager
                                                          .GetPackageInfo(CrossCurrentActivity.Current.Activity.PackageName, 0).LastUpdateTime;
    }
}
