/*
 * Mutable coordinate pair; the constructor stores both values as given, with no range checks.
 */
namespace GarroLor.Custom
{
	public class LatLng
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public LatLng(double lat, double lng)
		{
			Latitude = lat;
			Longitude = lng;
		}
	}
}
