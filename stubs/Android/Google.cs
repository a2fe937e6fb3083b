// Stand-in for AndroidX Core, Google Play services (tasks, API client, places, fused location, maps) and Firebase Messaging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.StandIn;

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            private Builder With(System.Action set)
            {
                set();
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel) => With(() => _notification.Flags = autoCancel ? _notification.Flags | NotificationFlags.AutoCancel : _notification.Flags & ~NotificationFlags.AutoCancel);
            public Builder SetContentIntent(PendingIntent intent) => With(() => _notification.ContentIntent = intent);
            public Builder SetSound(Android.Net.Uri sound) => With(() => _notification.Sound = sound);
            public Builder SetColor(int argb) => With(() => _notification.Color = argb);
            public Builder SetSmallIcon(int icon) => With(() => _notification.SmallIcon = icon);
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => With(() => _notification.LargeIcon = icon);
            public Builder SetContentTitle(string title) => With(() => _notification.Title = title);
            public Builder SetContentText(string text) => With(() => _notification.Text = text);
            public Builder SetPriority(int priority) => With(() => _notification.Priority = priority);
            public Builder SetChannelId(string channelId) => With(() => _notification.ChannelId = channelId);
            public Builder AddAction(Action action) => With(() => _notification.Actions.Add(action));
            public Builder SetStyle(BigTextStyle style) => With(() => _notification.BigText = style.Text);

            /// <summary>
            /// Returns the one notification this builder edits, so a later setter call also changes
            /// what an earlier Build returned; AndroidX makes a new Notification on each Build.
            /// </summary>
            public Notification Build() => _notification;
        }

        public class Action : Java.Lang.Object
        {
            public string Title { get; private set; }
            public PendingIntent ActionIntent { get; private set; }

            public class Builder : Java.Lang.Object
            {
                private readonly Action _action;

                public Builder(int icon, string title, PendingIntent intent)
                {
                    _action = new Action { Title = title, ActionIntent = intent };
                }

                public Action Build() => _action;
            }
        }

        public class BigTextStyle : Java.Lang.Object
        {
            public string Text { get; private set; }

            public BigTextStyle BigText(string text)
            {
                Text = text;
                return this;
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>Makes content URIs for files, for an authority that the manifest declares.</summary>
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var device = AndroidDevice.Current;
            if (!device.Manifest.Descendants("provider").Any(p => (string)p.Attribute(AndroidDevice.AndroidNs + "authorities") == authority))
            {
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            }
            var uri = $"content://{authority}/files/{Uri.EscapeDataString(System.IO.Path.GetFileName(file.AbsolutePath))}";
            device.ContentFiles[uri] = file.AbsolutePath;
            return Android.Net.Uri.Parse(uri);
        }
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    /// <summary>A Play services task: its result reaches the listener on the main thread.</summary>
    public class Task : Java.Lang.Object
    {
        private readonly Java.Lang.Object _result;

        public Task(Java.Lang.Object result)
        {
            _result = result;
        }

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            AndroidDevice.Current.Post(() => listener.OnSuccess(_result));
            return this;
        }
    }
}

namespace Android.Gms.Common
{
    public static class GooglePlayServicesUtil
    {
        public const int GooglePlayServicesVersionCode = 12451000;
    }
}

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object
    {
        public Api(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        public bool IsConnected { get; private set; }
        public bool IsConnecting => false;
        public List<Api> Apis { get; } = new List<Api>();

        /// <summary>
        /// Connects at once in this stub, so IsConnecting is always false; the Play services client
        /// connects asynchronously and reports through its connection callbacks.
        /// </summary>
        public void Connect()
        {
            IsConnected = true;
            AndroidDevice.Current.Show("Google API client connected: " + string.Join(", ", Apis.Select(a => a.Name)));
        }

        public void Disconnect()
        {
            IsConnected = false;
            AndroidDevice.Current.Show("Google API client disconnected");
        }

        public class Builder : Java.Lang.Object
        {
            private readonly GoogleApiClient _client = new GoogleApiClient();

            public Builder(Context context)
            {
            }

            public Builder AddApi(Api api)
            {
                _client.Apis.Add(api);
                return this;
            }

            public GoogleApiClient Build() => _client;
        }
    }
}

namespace Android.Gms.Location
{
    public static class LocationServices
    {
        public static readonly Android.Gms.Common.Apis.Api API = new Android.Gms.Common.Apis.Api("LocationServices.API");
        public static readonly FusedLocationProviderApi FusedLocationApi = new FusedLocationProviderApi();
    }

    public class FusedLocationProviderApi : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the client and reads the device's location even when the client is not
        /// connected, whereas Play services throws IllegalStateException for a client that is not
        /// yet connected.
        /// </summary>
        public Android.Locations.Location GetLastLocation(Android.Gms.Common.Apis.GoogleApiClient client) => AndroidDevice.Current.Location;
    }
}

namespace Android.Gms.Location.Places
{
    public interface IAutocompletePrediction
    {
        string PlaceId { get; }
        string GetFullText(object matchStyle);
    }

    public interface IPlace
    {
        LatLng LatLng { get; }
    }

    public class DataBuffer<T> : Java.Lang.Object, IEnumerable<T>
    {
        internal List<T> Items { get; } = new List<T>();

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class AutocompletePredictionBuffer : DataBuffer<IAutocompletePrediction>
    {
    }

    public class PlaceBuffer : DataBuffer<IPlace>
    {
    }

    public static class PlacesClass
    {
        public static readonly Android.Gms.Common.Apis.Api GEO_DATA_API = new Android.Gms.Common.Apis.Api("Places.GEO_DATA_API");
        public static readonly GeoDataApi GeoDataApi = new GeoDataApi();
    }

    /// <summary>Searches the places that the device holds.</summary>
    public class GeoDataApi : Java.Lang.Object
    {
        private class Place : IAutocompletePrediction, IPlace
        {
            public string PlaceId { get; set; }
            public string Name { get; set; }
            public LatLng LatLng { get; set; }

            public string GetFullText(object matchStyle) => Name;
        }

        private static IEnumerable<Place> Places => AndroidDevice.Current.Places.Select(p => new Place { PlaceId = p.Id, Name = p.Name, LatLng = p.Position });

        public Task<AutocompletePredictionBuffer> GetAutocompletePredictionsAsync(Android.Gms.Common.Apis.GoogleApiClient client, string query, LatLngBounds bounds, object filter)
        {
            var buffer = new AutocompletePredictionBuffer();
            // Matches by case-insensitive substring of the name, and null bounds throw as soon as
            // a name matches; Play services treats the bounds as optional and ranks the
            // predictions itself.
            buffer.Items.AddRange(Places.Where(p => p.Name.Contains(query, StringComparison.OrdinalIgnoreCase) && bounds.Contains(p.LatLng)));
            return System.Threading.Tasks.Task.Run(() => buffer);
        }

        public Task<PlaceBuffer> GetPlaceByIdAsync(Android.Gms.Common.Apis.GoogleApiClient client, params string[] ids)
        {
            var buffer = new PlaceBuffer();
            buffer.Items.AddRange(Places.Where(p => ids.Contains(p.PlaceId)));
            return System.Threading.Tasks.Task.Run(() => buffer);
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// Stores the coordinates as given; the Play services LatLng clamps latitude to -90..90 and
        /// wraps longitude into -180..180.
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        /// <summary>
        /// Formats as latitude,longitude; the Play services LatLng prints them as lat/lng:
        /// (latitude,longitude).
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", Latitude, Longitude);
    }

    public class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }
        public LatLng Northeast { get; }

        /// <summary>
        /// Tests plain ranges, so bounds whose southwest longitude exceeds the northeast longitude
        /// contain no point; Play services treats such bounds as crossing the 180th meridian.
        /// </summary>
        public bool Contains(LatLng point) => point.Latitude >= Southwest.Latitude && point.Latitude <= Northeast.Latitude
            && point.Longitude >= Southwest.Longitude && point.Longitude <= Northeast.Longitude;

        public class Builder : Java.Lang.Object
        {
            private readonly List<LatLng> _points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                _points.Add(point);
                return this;
            }

            public LatLngBounds Build() => _points.Count == 0
                ? throw new InvalidOperationException("no included points")
                : new LatLngBounds(new LatLng(_points.Min(p => p.Latitude), _points.Min(p => p.Longitude)), new LatLng(_points.Max(p => p.Latitude), _points.Max(p => p.Longitude)));
        }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        public string Description { get; set; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap bitmap) => new BitmapDescriptor { Description = "bitmap " + bitmap.Source };

        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor { Description = "default" };

        public static BitmapDescriptor DefaultMarker(float hue) => hue < 0 || hue >= 360
            ? throw new ArgumentOutOfRangeException(nameof(hue))
            : new BitmapDescriptor { Description = "default hue " + hue.ToString(CultureInfo.InvariantCulture) };
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal Marker Marker { get; } = new Marker();

        private MarkerOptions With(System.Action set)
        {
            set();
            return this;
        }

        public MarkerOptions SetPosition(LatLng position) => With(() => Marker.Position = position);
        public MarkerOptions SetTitle(string title) => With(() => Marker.Title = title);
        public MarkerOptions SetSnippet(string snippet) => With(() => Marker.Snippet = snippet);
        public MarkerOptions Anchor(float u, float v) => With(() => Marker.Anchor = (u, v));
        public MarkerOptions SetIcon(BitmapDescriptor icon) => With(() => Marker.SetIcon(icon));
        public MarkerOptions Draggable(bool draggable) => With(() => Marker.Draggable = draggable);
    }

    public class Marker : Java.Lang.Object
    {
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public (float U, float V) Anchor { get; set; }
        public BitmapDescriptor Icon { get; private set; }
        public bool Draggable { get; set; }
        public bool Visible { get; set; } = true;
        public bool IsInfoWindowShown { get; private set; }

        public void SetIcon(BitmapDescriptor icon) => Icon = icon;

        public void ShowInfoWindow() => IsInfoWindowShown = true;

        public void HideInfoWindow() => IsInfoWindowShown = false;
    }

    public class CameraPosition : Java.Lang.Object
    {
        public LatLng Target { get; set; }
        public float Zoom { get; set; }
    }
}

namespace Android.Gms.Maps
{
    public class CameraUpdate : Java.Lang.Object
    {
        internal Func<CameraPosition, CameraPosition> Apply { get; set; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng target, float zoom) => new CameraUpdate { Apply = _ => new CameraPosition { Target = target, Zoom = zoom } };

        public static CameraUpdate NewLatLng(LatLng target) => new CameraUpdate { Apply = c => new CameraPosition { Target = target, Zoom = c.Zoom } };

        /// <summary>Centres on the bounds; the zoom is the largest at which they fit, at 256 px a tile on a 1080 px screen.</summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate
        {
            Apply = _ =>
            {
                var span = Math.Max(bounds.Northeast.Latitude - bounds.Southwest.Latitude, bounds.Northeast.Longitude - bounds.Southwest.Longitude);
                var zoom = span <= 0 ? 21 : (float)Math.Min(21, Math.Log2(360 * (1080 - 2 * padding) / 256.0 / span));
                return new CameraPosition
                {
                    Target = new LatLng((bounds.Northeast.Latitude + bounds.Southwest.Latitude) / 2, (bounds.Northeast.Longitude + bounds.Southwest.Longitude) / 2),
                    Zoom = zoom,
                };
            }
        };
    }

    /// <summary>The map: keeps its markers and camera and raises its events when the device is told what the user did.</summary>
    public class GoogleMap : Java.Lang.Object
    {
        public List<Marker> Markers { get; } = new List<Marker>();
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition { Target = new LatLng(0, 0), Zoom = 2 };

        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MapLongClickEventArgs> MapLongClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<MarkerDragEndEventArgs> MarkerDragEnd;
        public event EventHandler<MyLocationChangeEventArgs> MyLocationChange;

        public Marker AddMarker(MarkerOptions options)
        {
            // Adds the marker that the options hold, so adding the same options twice adds one
            // marker object twice; Play services makes a new Marker on each call.
            Markers.Add(options.Marker);
            return options.Marker;
        }

        public void Clear() => Markers.Clear();

        public void MoveCamera(CameraUpdate update) => CameraPosition = update.Apply(CameraPosition);

        public void Click(LatLng point) => MapClick?.Invoke(this, new MapClickEventArgs { Point = point });

        public void LongClick(LatLng point) => MapLongClick?.Invoke(this, new MapLongClickEventArgs { Point = point });

        public void ClickMarker(Marker marker) => MarkerClick?.Invoke(this, new MarkerClickEventArgs { Marker = marker });

        /// <summary>The user drags a draggable marker to a point.</summary>
        public void DragMarker(Marker marker, LatLng point)
        {
            if (marker.Draggable)
            {
                marker.Position = point;
                MarkerDragEnd?.Invoke(this, new MarkerDragEndEventArgs { Marker = marker });
            }
        }

        public void ReportLocation(Android.Locations.Location location) => MyLocationChange?.Invoke(this, new MyLocationChangeEventArgs { Location = location });

        public class MapClickEventArgs : EventArgs
        {
            public LatLng Point { get; set; }
        }

        public class MapLongClickEventArgs : EventArgs
        {
            public LatLng Point { get; set; }
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public Marker Marker { get; set; }
        }

        public class MarkerDragEndEventArgs : EventArgs
        {
            public Marker Marker { get; set; }
        }

        public class MyLocationChangeEventArgs : EventArgs
        {
            public Android.Locations.Location Location { get; set; }
        }
    }

    public class MapView : Android.Views.View
    {
        public MapView(Context context) : base(context)
        {
        }

        public GoogleMap Map { get; } = new GoogleMap();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>The token of this install on the current device.</summary>
        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(AndroidDevice.Current.Token);
    }

    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }
}
