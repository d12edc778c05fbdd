// Stand-in for Xamarin.Forms.Maps, which NuGet does not serve here. Nothing is drawn: the map keeps its pins and the
// region it was moved to; positions, distances and spans use the real arithmetic (mean Earth radius).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum MapType { Street, Satellite, Hybrid }
    public enum PinType { Generic, Place, SavedPin, SearchResult }

    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90d), 90d);
            // Longitude wraps into [-180, 180) here, so 190 becomes -170 and 180 becomes -180;
            // Xamarin.Forms.Maps clamps it instead, giving 180 for both.
            Longitude = ((longitude + 180d) % 360d + 360d) % 360d - 180d;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;
        public override bool Equals(object obj) => obj is Position other && Equals(other);
        public override int GetHashCode() => Latitude.GetHashCode() * 397 ^ Longitude.GetHashCode();
        public static bool operator ==(Position left, Position right) => left.Equals(right);
        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters) { Meters = meters; }

        public double Meters { get; }

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    public sealed class MapSpan
    {
        const double EarthRadiusMeters = 6371000d;
        static readonly double MetersPerDegree = EarthRadiusMeters * Math.PI / 180d;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 0d), 180d);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 0d), 360d);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
        public Distance Radius => new Distance(LatitudeDegrees / 2d * MetersPerDegree);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latitudeDegrees = 2d * radius.Meters / MetersPerDegree;
            double longitudeDegrees = latitudeDegrees / Math.Cos(center.Latitude * Math.PI / 180d);
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }
    }

    public class Pin : Element
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public Map(MapSpan region) { VisibleRegion = region; }

        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        /// <summary>The region shown: the one given at construction, then the last one moved to.</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// The region given to the constructor or to MoveToRegion is recorded at once here; in
        /// Xamarin.Forms.Maps, VisibleRegion is set only when the platform map reports the region
        /// it shows.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
    }
}
