// Stand-in for Xam.Plugin.Geolocator (Plugin.Geolocator, Plugin.Geolocator.Abstractions), which NuGet does not
// serve here. GPS on but no fix unless a test sets CurrentPosition; an address is found only among the
// addresses a test put in Addresses.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static GeolocatorImplementation Current { get; set; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation : IGeolocator
    {
        public Position CurrentPosition { get; set; }

        public Dictionary<string, Position> Addresses { get; } = new Dictionary<string, Position>(StringComparer.OrdinalIgnoreCase);

        public double DesiredAccuracy { get; set; } = 100;

        public bool IsGeolocationAvailable { get; set; } = true;

        public bool IsGeolocationEnabled { get; set; } = true;

        // Without a fix it waits out the timeout (or the token) and fails, as a receiver with no signal does.
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (CurrentPosition == null)
                await Task.Delay(timeout ?? Timeout.InfiniteTimeSpan, token ?? CancellationToken.None);
            return CurrentPosition ?? throw new TimeoutException("Sem posição (GPS).");
        }

        public Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address, string mapKey = null)
            => Task.FromResult<IEnumerable<Position>>(Addresses.TryGetValue(address ?? "", out var posicao)
                ? new[] { posicao } : new Position[0]);
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
        Task<IEnumerable<Position>> GetPositionsForAddressAsync(string address, string mapKey = null);
    }

    public class Position
    {
        public Position() { }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
