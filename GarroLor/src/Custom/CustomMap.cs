/*
 * Map that opens on a fixed centre position with a 200-metre radius and an empty CustomPins list.
 */
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace GarroLor.Custom
{
    public class CustomMap : Map
    {
        public CustomMap()
            : base(MapSpan.FromCenterAndRadius
                    (new Position(-14.301384064223978, -51.96338882568358),
                    new Distance(
                        200)))
        {
            CustomPins = new List<CustomPin>();
        }

        public List<CustomPin> CustomPins { get; set; }
    }
}
