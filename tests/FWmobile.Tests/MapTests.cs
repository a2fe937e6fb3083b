/*
 * Renders a CustomMap through CustomMapRenderer and checks how its pin collection turns into
 * Google Map markers. It covers creation and styling, added, removed and edited pins, info windows
 * for the selected pin, click and drag handling in positioning mode, the camera helpers in
 * MapFunctions and the Play Services check. Three pins with distinct latitudes and different
 * styling are shared by the tests. The map's events are logged as strings in _events, so a test
 * can compare the exact sequence of ready, update, clicked and moved entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Gms.Common;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using FWmobile.Controls;
using FWmobile.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FWmobile.Tests
{
    public class MapTests : DeviceTest
    {
        /// <summary>
        /// The blank title is expected to show as "-" on the marker, and Address becomes the
        /// snippet. The red pin expects "default hue 0" and the icon pin a bitmap description.
        /// </summary>
        private readonly CustomMapPin _plain = new CustomMapPin { Title = " ", Address = "Hauptstraße 1", Position = new Position(49.0, 8.4) };
        private readonly CustomMapPin _colored = new CustomMapPin { Title = "LF", PinColor = Color.Red, Position = new Position(49.1, 8.5) };
        private readonly CustomMapPin _icon = new CustomMapPin { Title = "Hydrant", Icon = "hydrant.png", Position = new Position(49.2, 8.6) };
        private readonly CustomMap _map = new CustomMap();
        private readonly List<string> _events = new List<string>();
        private GoogleMap _googleMap;

        private GoogleMap RenderMap()
        {
            // ??= keeps a collection assigned before this call. Handlers are attached before
            // rendering so that the ready raised during rendering is logged.
            _map.Items ??= new ObservableCollection<CustomMapPin> { _plain, _colored, _icon };
            _map.ItemsReady += (s, e) => _events.Add("ready");
            _map.UpdateRequired += (s, e) => _events.Add("update");
            _map.MapPositionClicked += (s, p) => _events.Add("clicked " + p);
            _map.ItemPositionChanged += (s, p) => _events.Add("moved " + p);
            // The native map is cached for MarkerOf and for the simulated clicks and drags.
            return _googleMap = Render<CustomMapRenderer>(_map).Control.Map;
        }

        /// <summary>
        /// Markers are matched to pins by latitude alone, so pins within one test need distinct
        /// latitudes. Single() fails on a duplicate or a missing marker.
        /// </summary>
        private Marker MarkerOf(CustomMapPin pin) => _googleMap.Markers.Single(m => m.Position.Latitude == pin.Position.Latitude);

        [Fact]
        public void ItemsBecomeMarkersAndFollowChanges()
        {
            RenderMap();
            Assert.Equal(new[] { "-", "LF", "Hydrant" }, _googleMap.Markers.Select(m => m.Title));
            Assert.Equal("Hauptstraße 1", MarkerOf(_plain).Snippet);
            // Every marker is expected to be anchored at its centre, (0.5, 0.5).
            Assert.All(_googleMap.Markers, m => Assert.Equal((0.5f, 0.5f), m.Anchor));
            Assert.Equal(new[] { "default", "default hue 0", "bitmap hydrant.png" }, _googleMap.Markers.Select(m => m.Icon.Description));
            Assert.Equal(new[] { "ready" }, _events);

            var added = new CustomMapPin { Title = "Neu", Position = new Position(48.0, 8.0) };
            // Adding a pin adds a marker, and later property changes on that pin must update its
            // marker.
            Run(() => _map.Items.Add(added));
            Assert.Equal(4, _googleMap.Markers.Count);
            Run(() => added.Title = "Neu 2");
            Assert.Equal("Neu 2", MarkerOf(added).Title);
            Run(() => _map.Items.RemoveAt(3));
            Assert.Equal(3, _googleMap.Markers.Count);
            // The pin has been removed, so this title change must not reach any marker. By now the
            // log holds exactly two ready entries, one from the initial render and one more from
            // the add and remove.
            Run(() => added.Title = "Alt");
            Assert.Equal(new[] { "ready", "ready" }, _events);

            // Several properties change in one batch. Blue maps to hue 240, and clearing Icon
            // falls back to a default-hue marker, which is checked only by prefix. Moving _icon to
            // 49.3 keeps MarkerOf working because the marker follows the pin.
            Run(() =>
            {
                _plain.Title = "Wache";
                _plain.Address = "Ring 2";
                _plain.IsVisible = false;
                _colored.PinColor = Color.Blue;
                _icon.Icon = null;
                _icon.Position = new Position(49.3, 8.7);
            });
            var marker = MarkerOf(_plain);
            Assert.Equal(("Wache", "Ring 2", false), (marker.Title, marker.Snippet, marker.Visible));
            Assert.Equal("default hue 240", MarkerOf(_colored).Icon.Description);
            Assert.StartsWith("default hue", MarkerOf(_icon).Icon.Description);
            Assert.Equal(8.7, MarkerOf(_icon).Position.Longitude);

            // Pins arrive while a rebuild waits for an icon.
            Run(() =>
            {
                _map.Items.Add(new CustomMapPin { Title = "Wache 2", Icon = "wache.png", Position = new Position(47.0, 8.0) });
                _map.Items.RemoveAt(0);
                _map.Items.Add(added);
            });
            // The items end up as LF, Hydrant, Wache 2, Alt, yet the expected marker order puts
            // the icon-bearing Wache 2 last.
            Assert.Equal(new[] { "LF", "Hydrant", "Alt", "Wache 2" }, _googleMap.Markers.Select(m => m.Title));
        }

        [Fact]
        public void SelectedItemOpensInfoWindow()
        {
            RenderMap();
            // Selecting a pin opens its marker's info window, and clearing the selection closes it
            // again.
            _map.SelectedItem = _colored;
            Assert.True(MarkerOf(_colored).IsInfoWindowShown);
            _map.SelectedItem = null;
            Assert.False(MarkerOf(_colored).IsInfoWindowShown);
        }

        [Fact]
        public void ModesReportClicksOrMoveSelectedPin()
        {
            RenderMap();
            // Switching positioning mode on and off with no selection must leave ordinary click
            // reporting in place.
            _map.IsPositioningMode = true;
            _map.IsPositioningMode = false;
            _googleMap.Click(new LatLng(1, 2));
            _googleMap.ClickMarker(MarkerOf(_plain));
            _googleMap.LongClick(new LatLng(3, 4));
            // A map click reports its position, and a marker click reports the pin's position,
            // 49,8.4. The long click adds nothing outside positioning mode.
            Assert.Equal(new[] { "ready", "clicked 1,2", "clicked 49,8.4" }, _events);

            // With a pin selected, positioning mode makes its marker draggable. Plain clicks are
            // then ignored, while long clicks and drags move the pin and log "moved".
            _map.SelectedItem = _plain;
            _map.IsPositioningMode = true;
            Assert.True(MarkerOf(_plain).Draggable);
            _googleMap.Click(new LatLng(1, 2));
            _googleMap.LongClick(new LatLng(3, 4));
            Assert.Equal(new Position(3, 4), _plain.Position);
            _googleMap.DragMarker(MarkerOf(_plain), new LatLng(5, 6));
            Assert.Equal(new Position(5, 6), _plain.Position);
            // Skip(3) passes over "ready" and the two earlier "clicked" entries.
            Assert.Equal(new[] { "moved 3,4", "moved 5,6" }, _events.Skip(3));

            _map.IsPositioningMode = false;
            Assert.False(MarkerOf(_plain).Draggable);
            _googleMap.LongClick(new LatLng(7, 8));
            _googleMap.Click(new LatLng(9, 9));
            Assert.Equal("clicked 9,9", _events.Last());
            // Six entries: ready, two clicked, two moved, and the final click. The long click
            // after leaving the mode added nothing.
            Assert.Equal(6, _events.Count);
        }

        [Fact]
        public void PositioningModeBeforeMapIsReadyMovesDraggedPin()
        {
            // The renderer is built directly and positioning mode is switched on before the native
            // map is ready and before anything is selected. Dragging _colored must then move
            // _colored itself, not the later selected _plain.
            _map.Items = new ObservableCollection<CustomMapPin> { _plain, _colored };
            Run(() =>
            {
                Platform.CreateRendererWithContext(new ContentPage { Content = _map }, Device.Top);
                _map.IsPositioningMode = true;
            });
            _googleMap = ((CustomMapRenderer)Platform.GetRenderer(_map)).Control.Map;
            _map.SelectedItem = _plain;
            _googleMap.DragMarker(MarkerOf(_colored), new LatLng(5, 6));
            Assert.Equal(new Position(5, 6), _colored.Position);
            Assert.Equal(new Position(49.0, 8.4), _plain.Position);
        }

        [Fact]
        public void MapFunctionsMoveCamera()
        {
            RenderMap();
            var functions = _map.MapFunctions;
            functions.MoveToCenter(new Position(50, 9));
            Assert.Equal(new Position(50, 9), functions.GetMapCenter());

            // Until the map reports a location, GetUserLocation returns the default Position.
            Assert.Equal(new Position(), functions.GetUserLocation());
            _googleMap.ReportLocation(new Android.Locations.Location { Latitude = 48.5, Longitude = 8.2 });
            Assert.Equal(new Position(48.5, 8.2), functions.GetUserLocation());

            // The location reported to the map does not move the camera here. Only after
            // Device.Location is set does MoveCameraToUserLocation centre on it, at zoom 17.
            functions.MoveCameraToUserLocation();
            Assert.Equal(new Position(50, 9), functions.GetMapCenter());
            Device.Location = new Android.Locations.Location { Latitude = 48.0, Longitude = 7.9 };
            functions.MoveCameraToUserLocation();
            Assert.Equal((48.0, 7.9, 17f), (_googleMap.CameraPosition.Target.Latitude, _googleMap.CameraPosition.Target.Longitude, _googleMap.CameraPosition.Zoom));

            // The pins span latitudes 49.0 to 49.2 and longitudes 8.4 to 8.6, so the bounds centre
            // is (49.1, 8.5). With no pins, ShowAllPins leaves the camera where it was.
            functions.ShowAllPins();
            Assert.Equal(new Position(49.1, 8.5), functions.GetMapCenter());
            Run(() => _map.Items.Clear());
            functions.ShowAllPins();
            Assert.Equal(new Position(49.1, 8.5), functions.GetMapCenter());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MissingOrOldPlayServicesRequireUpdate(bool installed)
        {
            // Both a missing Play Services package and one whose version code is one below the
            // required value must make "update" the first logged event.
            Device.Packages.Remove("com.google.android.gms");
            if (installed)
            {
                Device.Packages["com.google.android.gms"] = (GooglePlayServicesUtil.GooglePlayServicesVersionCode - 1, true);
            }
            RenderMap();
            Assert.Equal("update", _events.First());
        }
    }
}
