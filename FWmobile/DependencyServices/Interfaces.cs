/*
 * Declares the device features that shared code asks the platform for: app state, version data,
 * external navigation, PNG to JPEG conversion, local file storage, place search and notification
 * channel settings. The only classes here are TKNativeAndroidPlaceResult and TKPlaceDetails, which
 * just hold data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace FWmobile.DependencyServices
{
    public interface IAppState
    {
        bool IsBackground { get; }
        bool IsRunning { get; }
    }

    public interface IAppVersion
    {
        string CurrentAppVersion { get; }
        long InstallationTime { get; }
        long LastUpdateTime { get; }
    }

    public enum ExternalNavigationProvider
    {
        GoogleMaps,
        GoogleMapsGo,
        Sygic,
    }

    public interface IExternalNavigation
    {
        /// <summary>
        /// The description may be left out, and it then defaults to null.
        /// </summary>
        void StartNavigation(double toLatitude, double toLongitude, ExternalNavigationProvider provider, string? description = null);
        bool IsAppInstalled(ExternalNavigationProvider provider);
    }

    public interface IImageConverter
    {
        Stream ConvertPngToJpeg(Stream stream);
    }

    public interface ILocalStorage
    {
        void DeleteFile(string fileName);
        bool FileExists(string fileName);
        void OpenFile(string fileName, string contentType);
        /// <summary>
        /// Progress may be null; the size, stream and token are passed together so an
        /// implementation can report progress and stop early.
        /// </summary>
        Task StoreFileAsync(Stream stream, long size, string fileName, IProgress<int>? progress, CancellationToken cancellationToken);
    }

    public interface IPlaceResult
    {
        string Description { get; }
        string PlaceId { get; }
    }

    /// <summary>
    /// Carries a place result in settable properties, so it can be filled in after construction.
    /// </summary>
    public class TKNativeAndroidPlaceResult : IPlaceResult
    {
        public string Description { get; set; }
        public string PlaceId { get; set; }
    }

    public class TKPlaceDetails
    {
        public Position Coordinate { get; set; }
    }

    public interface INativePlacesApi
    {
        Task<IEnumerable<IPlaceResult>> GetPredictions(string query, MapSpan bounds, CancellationToken token);
        void Connect();
        void DisconnectAndRelease();
        /// <summary>
        /// May give null instead of details, so check the result before reading Coordinate.
        /// </summary>
        Task<TKPlaceDetails?> GetDetails(string id);
    }

    public interface IAndroidNotificationChannelSettings
    {
        void OpenSettings(int schleifeId, string schleifeName);
    }
}
