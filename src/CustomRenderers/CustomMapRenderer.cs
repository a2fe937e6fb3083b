/*
 * Android renderer for CustomMap that keeps the form map's Items shown as Google Maps markers and
 * acts as the map's IMapFunctions for camera and location queries. Markers are built once the
 * native map is ready. After that they follow Items through collection change events and each
 * pin's PropertyChanged. The two gesture modes never run together: positioning mode moves pins by
 * long-click or drag and reports the new position, and the other mode reports taps as clicked
 * positions. Until OnMapReady runs there is no map, and every map operation returns early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Gms.Common;
using Android.Gms.Location;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using FWmobile.Controls;
using Plugin.CurrentActivity;
using Android.Content.PM;
using Android.Locations;
using System.Threading.Tasks;
using FWmobile.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using View = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomMap), typeof(FWmobile.Droid.CustomRenderers.CustomMapRenderer))]

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomMapRenderer : MapRenderer, IMapFunctions
    {

        /// <summary>
        /// Set only after OnMapReady has attached its handlers, so collection changes before that
        /// are ignored; the rebuild that OnMapReady runs picks them up.
        /// </summary>
        private GoogleMap _map;
        /// <summary>
        /// Pin to native marker lookup, keyed by the pins' own equality. UpdatePins clears it
        /// together with the map, so after a rebuild it holds the markers that are on the map.
        /// </summary>
        private readonly Dictionary<CustomMapPin, Marker> _markers = new Dictionary<CustomMapPin, Marker>();
        /// <summary>
        /// The Items collection whose changes this renderer follows.
        /// </summary>
        private ObservableCollection<CustomMapPin> _items;
        private bool _onMapReadyPerformed;
        /// <summary>
        /// The marker whose info window is open. Long-click moves the pin that belongs to this
        /// marker.
        /// </summary>
        private Marker _selectedMarker;
        /// <summary>
        /// Last fix reported by MyLocationChange; a default Position of 0, 0 until the first one
        /// arrives.
        /// </summary>
        private Position _userLocation;
       

        public CustomMapRenderer(Android.Content.Context context) : base(context)
        {
        }
        private CustomMap FormsMap => Element as CustomMap;

        /// <summary>
        /// Raised after each full marker rebuild in UpdatePins, not after single additions.
        /// </summary>
        public event EventHandler ItemsReady;
        /// <summary>
        /// Raised during first registration when the Google Play services package is missing, older
        /// than the client library's version code, or cannot be queried.
        /// </summary>
        public event EventHandler UpdateRequired;

        #region IMapFunctions Implementation

        public Position GetMapCenter()
        {
            // Reads the camera target; before the map is ready the caller gets a default Position
            // of 0, 0.
            return _map != null ? new Position(_map.CameraPosition.Target.Latitude, _map.CameraPosition.Target.Longitude) : new Position();
        }

        public Position GetUserLocation()
        {
            // Comes from the map's my-location updates, not from a fresh location query.
            return _map != null ? _userLocation : new Position();
        }

        public void MoveCameraToUserLocation()
        {
            if ( _map == null)
                return;

            if (!MainApplication.GoogleApiClient.IsConnected)
            {
                MainApplication.GoogleApiClient.Connect();
            }

            // Connecting completes later; until then, and while no location is known, the camera
            // stays where it is.
            var location = MainApplication.GoogleApiClient.IsConnected ? LocationServices.FusedLocationApi.GetLastLocation(MainApplication.GoogleApiClient) : null;
            if (location == null)
                return;

            // Zoom level 17 shows a close street-level view around the last known fix.
            var camera = CameraUpdateFactory.NewLatLngZoom(new LatLng(location.Latitude, location.Longitude),17);
            _map?.MoveCamera(camera);
        }

        public void ShowAllPins()
        {
            if (_map == null)
                return;

            // With no markers the bounds builder has no points, and it cannot build empty bounds.
            if (_markers == null || _markers.Any() == false)
                return;

            var builder = new LatLngBounds.Builder();
            // Uses each marker's current native position, so a dragged marker counts where it now
            // sits.
            _markers.ToList().ForEach(i =>
            {
                builder.Include(i.Value.Position);
            });

            // The 15 is padding in pixels kept between the outermost markers and the map edge.
            _map.MoveCamera(CameraUpdateFactory.NewLatLngBounds(builder.Build(), 15));
        }

        public void MoveToCenter(Position center)
        {
            if (_map == null)
                return;

            // Keeps the current zoom and only recenters.
            _map.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(center.Latitude, center.Longitude)));
        }

        #endregion

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            // Detaches the gesture handlers of the mode the old element was in, matching what
            // OnMapReady or a mode switch attached.
            if (e.OldElement != null && _map != null)
            {
                if ((e.OldElement as CustomMap).IsPositioningMode)
                {
                    _map.MapLongClick -= MapLongClick;
                    _map.MarkerDragEnd -= MarkerDragEnd;
                }
                else
                {
                    _map.MarkerClick -= MarkerClick;
                    _map.MapClick -= MapClick;
                }
            }

            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // The renderer registers itself only once per form map, and the Play services
                // check runs only at that time.
                if (!FormsMap.HasMapFunctions)
                {
                    FormsMap.SetMapFunctions(this);

                    PackageInfo packageInfo = null;
                    try
                    {
                        // GetPackageInfo throws when the package is not installed, and the catch
                        // turns that into the same update notice.
                        packageInfo = Context.PackageManager.GetPackageInfo("com.google.android.gms", 0);
                        if (packageInfo == null ||
                            packageInfo.VersionCode < GooglePlayServicesUtil.GooglePlayServicesVersionCode)
                        {
                            UpdateRequired(this, new EventArgs());
                        }
                    }
                    catch
                    {
                        UpdateRequired(this, new EventArgs());
                    }
                }

                // Moves the collection subscription to the new element's Items so the old
                // collection no longer drives markers.
                if (_items != null)
                {
                    _items.CollectionChanged -= OnCollectionChanged;
                }
                _items = FormsMap.Items;
                if (FormsMap.Items != null)
                {
                    FormsMap.Items.CollectionChanged += OnCollectionChanged;
                }
                
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // A replaced Items collection takes the old one's subscription and gets a full marker
            // rebuild.
            if (e.PropertyName == CustomMap.ItemsProperty.PropertyName)
            {
                if (_items != null)
                {
                    _items.CollectionChanged -= OnCollectionChanged;
                }
                _items = FormsMap.Items;
                if (FormsMap.Items != null)
                {
                    FormsMap.Items.CollectionChanged += OnCollectionChanged;
                }

                UpdatePins();
            }

            else if (e.PropertyName == CustomMap.SelectedItemProperty.PropertyName)
            {
                // Selecting a pin opens its marker's info window; clearing the selection closes
                // the open one and forgets it.
                if (FormsMap.SelectedItem != null)
                {
                    SetSelectedItem(FormsMap.SelectedItem);
                }
                else
                {
                    if (_selectedMarker != null)
                    {
                        _selectedMarker.HideInfoWindow();
                        _selectedMarker = null;
                    }
                }
            }
            else if (e.PropertyName == CustomMap.IsPositioningModeProperty.PropertyName && _map != null)
            {
                // Swaps the handler sets so only one mode's gestures are active. Only the selected
                // marker's draggability changes here. Before the map is ready, OnMapReady attaches
                // the handlers of the mode it finds.
                if (FormsMap.IsPositioningMode)
                {
                    _map.MarkerClick -= MarkerClick;
                    _map.MapClick -= MapClick;
                    _map.MapLongClick += MapLongClick;
                    _map.MarkerDragEnd += MarkerDragEnd;
                    if (_selectedMarker != null)
                        _selectedMarker.Draggable = true;
                }
                else
                {
                    _map.MapLongClick -= MapLongClick;
                    _map.MarkerDragEnd -= MarkerDragEnd;
                    _map.MarkerClick += MarkerClick;
                    _map.MapClick += MapClick;
                    if (_selectedMarker != null)
                        _selectedMarker.Draggable = false;
                }
            }
        }

        private async void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Before the map is ready, changes are dropped, and OnMapReady later rebuilds from the
            // current Items.
            if (_map != null)
            {
                var sourceHandler = new FileImageSourceHandler();

                // Additions append markers one by one without raising ItemsReady. Remove, Replace,
                // Move and Reset all fall back to a full rebuild, which does raise it.
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (CustomMapPin item in e.NewItems)
                    {
                        await AddPin(item, sourceHandler);
                    }
                }
                else
                {
                    await UpdatePins();
                }
            }
        }

        protected override async void OnMapReady(GoogleMap googleMap)
        {
            base.OnMapReady(googleMap);
            
            // My-location updates are tracked in both modes; only the click handlers depend on the
            // mode.
            googleMap.MyLocationChange += MyLocationChange;
            if (FormsMap.IsPositioningMode)
            {
                googleMap.MapLongClick += MapLongClick;
                googleMap.MarkerDragEnd += MarkerDragEnd;
            }
            else
            {
                googleMap.MarkerClick += MarkerClick;
                googleMap.MapClick += MapClick;
            }

            // Assigned after the handlers are attached and right before the first rebuild, so
            // OnCollectionChanged starts acting from here on.
            _map = googleMap;

            await UpdatePins();
        }

        private async Task UpdatePins()
        {
            if (_map == null)
                return;

            // Clearing the native map removes every marker, so the lookup is emptied with it to
            // keep both in step.
            _map.Clear();
            _markers.Clear();

            // No Items means an empty map and no ItemsReady event.
            if (FormsMap.Items == null)
                return;

            var sourceHandler = new FileImageSourceHandler();
            // A copy, because items may be added while icons load.
            foreach (var item in FormsMap.Items.ToList())
            {
                await AddPin(item, sourceHandler);
            }

            // Raised only after every icon has loaded and every marker is placed.
            OnItemsReady();
        }

        private async Task AddPin(CustomMapPin item, FileImageSourceHandler sourceHandler)
        {
            var markerWithIcon = new MarkerOptions();
            markerWithIcon.SetPosition(new LatLng(item.Position.Latitude, item.Position.Longitude));
            // Blank titles get a placeholder, so each marker has a title for its info window.
            markerWithIcon.SetTitle(string.IsNullOrWhiteSpace(item.Title) ? "-" : item.Title);
            markerWithIcon.SetSnippet(item.Address);
            // Puts the icon's center on the coordinate instead of the default bottom-center tip,
            // so a round icon sits centered on the point.
            markerWithIcon.Anchor(0.5f, 0.5f);

            try
            {
                if (item.Icon != null)
                {
                    // Custom icons load from the pin's image source. Any failure in loading or
                    // converting the image falls through to the default marker below.
                    var icon = await sourceHandler.LoadImageAsync(item.Icon, Context);
                    markerWithIcon.SetIcon(BitmapDescriptorFactory.FromBitmap(icon));
                }
                else
                {
                    if (item.PinColor != Color.Default)
                    {
                        // The Android hue runs from 0 to 360, but the marker factory accepts only
                        // hues below 360, so a hue of 360 becomes 359.
                        var hue = Math.Min(item.PinColor.ToAndroid().GetHue(), 359.0);
                        markerWithIcon.SetIcon(BitmapDescriptorFactory.DefaultMarker((float) hue));
                    }
                    else
                    {
                        markerWithIcon.SetIcon(BitmapDescriptorFactory.DefaultMarker());
                    }
                }
            }
            catch (Exception ex)
            {
                markerWithIcon.SetIcon(BitmapDescriptorFactory.DefaultMarker());
            }
            

            // In positioning mode every new marker can be dragged, and MarkerDragEnd turns the
            // drag into a pin move.
            markerWithIcon.Draggable(FormsMap.IsPositioningMode);

            // databinding will update the marker; detaching first keeps one handler per pin over
            // rebuilds
            item.PropertyChanged -= ItemPropertyChanged;
            item.PropertyChanged += ItemPropertyChanged;

            // An overlapping rebuild or add may have placed this pin while the icon loaded.
            if (_markers.ContainsKey(item))
                return;

            _markers.Add(item, _map.AddMarker(markerWithIcon));            
        }

        private async void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as CustomMapPin;

            if (item == null || _markers == null)
                return;

            // A pin without a marker, e.g. one removed from Items, has nothing to update.
            _markers.TryGetValue(item, out var marker);

            // this happens while the pin position still to be updated 
            if (marker == null)
                return;

            // Each case copies one pin property onto the marker. The names are matched as plain
            // strings, so renaming a pin property stops its updates here.
            switch (e.PropertyName)
            {
                case "Title":
                    marker.Title = item.Title;
                    break;
                case "Address":
                    marker.Snippet = item.Address;
                    break;
                case "Icon":
                    if (item.Icon != null)
                    {
                        // A fresh handler loads the new image; without an icon, the marker becomes
                        // a default marker tinted by PinColor.
                        var icon = await new FileImageSourceHandler().LoadImageAsync(item.Icon, Context);
                        marker.SetIcon(BitmapDescriptorFactory.FromBitmap(icon));
                    }
                    else
                    {
                        marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(item.PinColor.ToAndroid().GetHue()));
                    }
                  
                    break;
                case "Position":
                    // Also reached when MapLongClick or MarkerDragEnd set the pin's Position,
                    // which is how a long-click moves the marker.
                    marker.Position = new LatLng(item.Position.Latitude, item.Position.Longitude);
                    break;
                case "PinColor":
                    marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(item.PinColor.ToAndroid().GetHue()));
                    break;
                case "IsVisible":
                    marker.Visible = item.IsVisible;
                    break;
            }            
        }

        private void MyLocationChange(object sender, GoogleMap.MyLocationChangeEventArgs e)
        {
            _userLocation = new Position(e.Location.Latitude, e.Location.Longitude);
        }

        private void MapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            // A tap on empty map reports the tapped coordinate.
            FormsMap.PositionClicked(new Position(e.Point.Latitude, e.Point.Longitude));
        }
        private void MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // A tap on a marker reports the marker's own position rather than the touch point.
            FormsMap.PositionClicked(new Position(e.Marker.Position.Latitude, e.Marker.Position.Longitude));
        }

        private void MapLongClick(object sender, GoogleMap.MapLongClickEventArgs e)
        {
            // Finds the pin of the selected marker. With no selection or no match, SingleOrDefault
            // returns a default pair whose Key is null.
            var pin = _markers?.SingleOrDefault(i => i.Value.Equals(_selectedMarker)).Key;

            if (pin != null)
            {
                // Setting Position raises the pin's PropertyChanged, and ItemPropertyChanged then
                // moves the marker to the pressed point.
                pin.Position = new Position(e.Point.Latitude, e.Point.Longitude);
            }

            // Reported even when no pin is selected, so the form map learns every long-pressed
            // point.
            FormsMap.OnItemPositionChanged(new Position(e.Point.Latitude, e.Point.Longitude));
        }

        private void MarkerDragEnd(object sender, GoogleMap.MarkerDragEndEventArgs e)
        {
            // Moves the pin of the dragged marker.
            var pin = _markers?.SingleOrDefault(i => i.Value.Equals(e.Marker)).Key;
            if (pin != null)
            {
                // The marker already sits at the drop point; writing that point back keeps the pin
                // in step and notifies through its PropertyChanged.
                pin.Position = new Position(e.Marker.Position.Latitude, e.Marker.Position.Longitude);
            }
            FormsMap.OnItemPositionChanged(new Position(e.Marker.Position.Latitude, e.Marker.Position.Longitude));
        }

        /// <summary>
        /// A pin without a marker leaves the selection as it is.
        /// </summary>
        private void SetSelectedItem(CustomMapPin pin)
        {
            if (_map == null || _markers == null)
                return;

            _markers.TryGetValue(pin, out var marker);

            // this happens while the pin position still to be updated 
            if (marker == null)
                return;

            _selectedMarker = marker;
            // Recording the marker lets MapLongClick find which pin to move.
            marker.ShowInfoWindow();
        }

        protected virtual void OnItemsReady()
        {
            ItemsReady?.Invoke(this, new EventArgs());
        }

        private void InvokeOnMapReadyBaseClassHack(GoogleMap googleMap)
        {
            // Looks up MapRenderer's own private, final OnMapReady and calls it with the given
            // map. The method may be plain or an explicit interface implementation whose reflected
            // name ends in ".OnMapReady". When neither is found, nothing happens.
            System.Reflection.MethodInfo methodInfo = null;
            foreach (var candidate in typeof(MapRenderer).GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
            {
                if (candidate.IsFinal && candidate.IsPrivate)
                {
                    if (string.Equals(candidate.Name, "OnMapReady", StringComparison.Ordinal))
                    {
                        methodInfo = candidate;
                        break;
                    }
                    if (candidate.Name.EndsWith(".OnMapReady", StringComparison.Ordinal))
                    {
                        methodInfo = candidate;
                        break;
                    }
                }
            }

            if (methodInfo != null)
            {
                methodInfo.Invoke(this, new object[] { googleMap });
            }
        }

    }
}
