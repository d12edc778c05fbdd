/*
 * Adds to the map Pin a Centro flag, two URL strings that default to empty, and an icon resource
 * id taken from shared parameters.
 */
using GarroLor.Resources;
using Xamarin.Forms.Maps;

namespace GarroLor.Custom
{
    public class CustomPin : Pin
    {
        public bool Centro { get; set; } = false;
        public string Url { get; set; } = string.Empty;
        public string UrlDelivery { get; set; } = string.Empty;
        public int IconResource { get; set; } = Resources.Resources.Parametros.CustomBluePin;
    }
}
