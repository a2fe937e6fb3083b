/*
 * Fetches Google Places autocomplete predictions limited to a box around a map region, and the
 * coordinate of a chosen place, using the shared GoogleApiClient held by MainApplication. Both
 * queries call Connect when the client is not connected, and Connect starts a connection only if
 * none is already in progress. The latest prediction buffer stays in _buffer until the next query
 * or DisconnectAndRelease disposes it.
 */
using Android.Gms.Location.Places;
using FWmobile.DependencyServices;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

[assembly: Xamarin.Forms.Dependency(typeof(FWmobile.Droid.DependencyServices.NativePlacesApi))]

namespace FWmobile.Droid.DependencyServices
{
    public class NativePlacesApi : INativePlacesApi
    {
        /// <summary>
        /// Native buffer from the latest prediction query. The result list copies text and id out
        /// of it, so the returned items do not refer to it.
        /// </summary>
        private AutocompletePredictionBuffer _buffer;

        public async Task<IEnumerable<IPlaceResult>> GetPredictions(string query, Xamarin.Forms.Maps.MapSpan bounds, CancellationToken token)
        {
            if (!MainApplication.GoogleApiClient.IsConnected)
            {
                Connect();
            }

            var result = new List<IPlaceResult>();

            var radius = bounds.Radius.Meters; // Search Radius in meters
            var lat = bounds.Center.Latitude * System.Math.PI / 180;

            //Set base coordinates                   
            double kmPerDegreeLatitude = 110.574235;
            // A degree of longitude shrinks with the cosine of latitude, which is in radians here.
            // At 48° that is about 110.57 × 0.669 ≈ 74 km; near ±90° it tends to zero, so lonJump
            // grows very large.
            double kmPerDegreeLongitude = 110.572833 * System.Math.Cos(lat);
            var latJump = radius / 1000 / kmPerDegreeLatitude;
            // These are half-widths in degrees. For a 5000 m radius at 48° latitude, latJump ≈ 5 /
            // 110.57 ≈ 0.045° and lonJump ≈ 5 / 74 ≈ 0.068°.
            var lonJump = radius / 1000 / kmPerDegreeLongitude;

            //calculate cordinates of box corners 
            var minLat = bounds.Center.Latitude - latJump;
            var minLon = bounds.Center.Longitude - lonJump;
            var maxLat = bounds.Center.Latitude + latJump;
            var maxLon = bounds.Center.Longitude + lonJump;

            if (_buffer != null)
            {
                _buffer.Dispose();
                _buffer = null;
            }

            //Get autocomplete prediction
            _buffer = await PlacesClass.GeoDataApi.GetAutocompletePredictionsAsync(MainApplication.GoogleApiClient, query, new Android.Gms.Maps.Model.LatLngBounds(new Android.Gms.Maps.Model.LatLng(minLat, minLon), new Android.Gms.Maps.Model.LatLng(maxLat, maxLon)), null);

            // The token is checked only after the request has finished; a cancelled call returns
            // an empty list rather than throwing.
            if (!token.IsCancellationRequested)
            {
                if (_buffer != null)
                {
                    result.AddRange(_buffer.Select(i => new TKNativeAndroidPlaceResult
                    {
                        Description = i.GetFullText(null),
                        PlaceId = i.PlaceId
                    }));
                }
            }

            return result;
        }

        public void Connect()
        {
            if (!MainApplication.GoogleApiClient.IsConnected && !MainApplication.GoogleApiClient.IsConnecting)
            {
                MainApplication.GoogleApiClient.Connect();
            }
        }

        public void DisconnectAndRelease()
        {
            if (MainApplication.GoogleApiClient.IsConnected)
            {
                MainApplication.GoogleApiClient.Disconnect();
            }

            _buffer?.Dispose();
        }

        public async Task<TKPlaceDetails?> GetDetails(string id)
        {
            if (!MainApplication.GoogleApiClient.IsConnected)
            {
                Connect();
            }

            // The place buffer is released when this method returns.
            using var placeDetails = await PlacesClass.GeoDataApi.GetPlaceByIdAsync(MainApplication.GoogleApiClient, id);

            if (placeDetails == null)
            {
                return null;
            }

            if (!placeDetails.Any())
            {
                return null;
            }

            // Only the first place's coordinate is copied out, before the buffer is disposed on
            // return.
            IPlace? place = placeDetails.First();

            return new TKPlaceDetails
            {
                Coordinate = new Xamarin.Forms.Maps.Position(place.LatLng.Latitude, place.LatLng.Longitude),
            };
        }
    }
}
