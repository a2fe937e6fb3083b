/*
 * Keeps the app's settings in static properties held only in memory, and defines small shared
 * helpers: a push device type, a picked-file holder, a photo picker contract, an alert shortcut,
 * two text colours and a choice between colours by theme.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FWmobile.Push.PushTypes;
using Xamarin.Forms;

namespace FWmobile.Helper
{
    /// <summary>
    /// The app's settings.
    /// </summary>
    public static class FwSettings
    {
        public static string ServerUrl { get; set; }
        /// <summary>
        /// Gets a new GUID each time the type is initialised, unless something sets it; the value
        /// is sent with the push token and refresh token requests.
        /// </summary>
        public static string DeviceID { get; set; } = Guid.NewGuid().ToString();
        public static string Username { get; set; }
        public static string RefreshToken { get; set; }

        /// <summary>
        /// A push that opened the app; App runs it once when it is active.
        /// </summary>
        public static PushType PushToRunWhenActive { get; set; }
    }

    /// <summary>
    /// RegisterPushToken sends the name of the member, "Android" or "IOS", as text.
    /// </summary>
    public enum PushContextDeviceType
    {
        Android,
        IOS,
    }

    /// <summary>
    /// A picked file.
    /// </summary>
    public class FileHelper
    {
        public FileHelper(string name, string contentType, Stream stream)
        {
            Name = name;
            ContentType = contentType;
            Stream = stream;
        }

        public string Name { get; }
        public string ContentType { get; }
        public Stream Stream { get; }
    }

    public interface IPhotoPickerService
    {
        /// <summary>
        /// May give null instead of a file, so callers must check.
        /// </summary>
        Task<FileHelper?> GetImageAsync();
    }

    public static class Dialogs
    {
        public static void Alert(string message) => UserDialogs.Instance.Alert(message);
    }

    public static class FwStyles
    {
        public static readonly Color LightTextColor = Color.Black;
        public static readonly Color DarkTextColor = Color.White;
    }

    public static class PlatformHelper
    {
        /// <summary>
        /// With no current Application, or any theme other than Dark, the light colour is returned.
        /// </summary>
        public static Color GetColorByTheme(Color light, Color dark) => Application.Current?.RequestedTheme == OSAppTheme.Dark ? dark : light;
    }
}
