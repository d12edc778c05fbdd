/*
 * Builds the store-locator map. Navigation parameters fill the private fields, then one of two
 * async void setups centers the shared static Mapa, drops a center pin and adds one pin per store
 * from lojasCollection. InitMap centers on a store with a red pin and, when the user coordinates
 * are nonzero, goes through SetPinUser to add a green user pin before the stores. InitUserMap
 * centers on the received coordinates as the user's spot. SetPinStores overwrites latitude,
 * longitude, logradouro and endereco for each store, so after it runs those fields hold the last
 * store's values. A zero in either coordinate is read as "no coordinate" throughout and triggers
 * geocoding of an address.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarroLor.Custom;
using GarroLor.Models;
using Plugin.Geolocator;
using Prism.Navigation;
using Xamarin.Forms.Maps;
using GarroLor.Classes;
using Plugin.Geolocator.Abstractions;
using Position = Xamarin.Forms.Maps.Position;
using static GarroLor.Models.MensagemErro;
using Acr.UserDialogs;

namespace GarroLor.ViewModels
{
    public class MapsPageViewModel : ViewModelBase
    {        
        /// <summary>
        /// Static, so it is shared by every instance and must be assigned before a map setup runs;
        /// while it is null, the first Mapa call throws and the setup's catch shows the failure
        /// toast.
        /// </summary>
        public static CustomMap Mapa { get; set; }        
        private CustomPin pin;        
        private string loja = string.Empty;
        private string endereco = string.Empty;
        private string logradouro = string.Empty;
        private string url = string.Empty;
        private string urlDelivery = string.Empty;
        /// <summary>
        /// Placeholders until OnNavigatedTo or a setup assigns real coordinates; the setups are
        /// only called after the received values are in place.
        /// </summary>
        private double centerLatitude = double.MinValue;
        private double centerLongitude = double.MinValue;
        private double latitude = double.MinValue;
        private double longitude = double.MinValue;
        private double latitudeUser = double.MinValue;
        private double longitudeUser = double.MinValue;
        private string tipo = string.Empty;
        private readonly string _loadingMessage = "Carregando Lojas no Mapa, Aguarde...";

        Dictionary<LatLng, Loja> lojasDentroDoRaio = new Dictionary<LatLng, Loja>();
        private Collection<Loja> lojasCollection = new Collection<Loja>();

        /// <summary>
        /// Pin icon resource ids: red marks the centered store, green the user's spot and blue each
        /// listed store.
        /// </summary>
        private int blueIcon = GarroLor.Resources.Resources.Parametros.CustomBluePin;
        private int redIcon = GarroLor.Resources.Resources.Parametros.CustomRedPin;
        private int greenIcon = GarroLor.Resources.Resources.Parametros.CustomGreenPin;


        public MapsPageViewModel() : base()
        {
            Titulo = "Onde Comprar - Mapa";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // Everything below runs only when the "endereco" key is present; otherwise the
                // fields keep their defaults and the map is left untouched.
                if (parameters.ContainsKey("endereco"))
                {
                    loja = (string)parameters["loja"];
                    endereco = (string)parameters["endereco"];
                    logradouro = (string)parameters["logradouro"];
                    url = (string)parameters["url"];
                    urlDelivery = (string)parameters["url_delivery"];
                    latitude = Convert.ToDouble(parameters["latitude"]);
                    longitude = Convert.ToDouble(parameters["longitude"]);
                    latitudeUser = Convert.ToDouble(parameters["latitude_user"]);
                    longitudeUser = Convert.ToDouble(parameters["longitude_user"]);
                    lojasCollection = (Collection<Loja>)parameters["lojas"];
                    tipo = (string)parameters["tipo"];                        

                    // "storecenter" centers the map on the chosen store; any other tipo treats
                    // latitude and longitude as the user's position.
                    if (tipo == "storecenter"){
                        // Async void: it reports its own errors instead of rethrowing them to
                        // this try block.
                        InitMap();
                    }
                    else{
                        InitUserMap();
                    }                    
                }
            }
            catch (Exception erro)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Mapa", "OnNavigatedTo", $"{_appVersion} - {_currentPlatform}", erro));
                SendListErrors();
                Commom.RedToast("Não foi possível montar o mapa.");
            }

        }

        private async void InitMap()
        {            
            try
            {
                var locator = CrossGeolocator.Current;
                // DesiredAccuracy is in meters; in this class the locator is used only to geocode
                // addresses.
                locator.DesiredAccuracy = 50;

                // Disposing the dialog closes it, so it stays up until every awaited pin step
                // below has finished.
                using (UserDialogs.Instance.Loading(_loadingMessage))
                {                    
                    centerLatitude = latitude;
                    centerLongitude = longitude;

                    // A zero in either coordinate means the store came without a location, so the
                    // first geocoding match for its address is used; with no match the center
                    // stays at the zero value.
                    if (centerLatitude == 0 || centerLongitude == 0)
                    {
                        var posF = (await locator.GetPositionsForAddressAsync(endereco)).FirstOrDefault();
                        if (posF != null)
                        {
                            centerLatitude = posF.Latitude;
                            centerLongitude = posF.Longitude;
                        }
                    }

                    // The map shows a radius of 0.2 miles, about 322 meters, around the center.
                    Mapa.MoveToRegion(
                        MapSpan.FromCenterAndRadius(
                            new Position(centerLatitude, centerLongitude),
                            Distance.FromMiles(0.2)));

                    pin = new CustomPin
                    {
                        Type = PinType.Generic,
                        Position = new Position(centerLatitude, centerLongitude),
                        Label = loja,
                        Address = logradouro,
                        IconResource = redIcon,
                        Centro = true,
                        Url = url,
                        UrlDelivery = urlDelivery
                    };
                    // The same pin object goes into both Pins and CustomPins, keeping the two
                    // lists in step; SetPinStores later checks Pins for duplicates.
                    Mapa.Pins.Add(pin);
                    Mapa.CustomPins.Add(pin);

                    // Both user coordinates must be nonzero for a user pin. For example, (-23.5,
                    // 0) counts as missing, and only the store pins are added.
                    if (latitudeUser != 0 && longitudeUser != 0)
                    {
                        await SetPinUser(locator);
                    }
                    else
                    {
                        await SetPinStores(locator);
                    }
                }

            }
            catch (Exception erro)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Mapa", "InitMap", $"{_appVersion} - {_currentPlatform}", erro));
                SendListErrors();
                Commom.RedToast("Não foi possível montar o mapa.");
            }
        }        

        private async void InitUserMap()
        {            
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;

                using (UserDialogs.Instance.Loading(_loadingMessage))
                {
                    // Unlike InitMap, there is no geocoding fallback; the received coordinates are
                    // used as they are, zero included.
                    centerLatitude = latitude;
                    centerLongitude = longitude;

                    Mapa.MoveToRegion(
                        MapSpan.FromCenterAndRadius(
                            new Position(centerLatitude, centerLongitude),
                            Distance.FromMiles(0.2)));

                    pin = new CustomPin
                    {
                        Type = PinType.Generic,
                        Position = new Position(centerLatitude, centerLongitude),
                        Label = "Você está aqui",
                        IconResource = greenIcon,
                        Centro = true,
                        Url = url,
                        UrlDelivery = urlDelivery                        
                    };
                    Mapa.Pins.Add(pin);
                    Mapa.CustomPins.Add(pin);

                    await SetPinStores(locator);
                }
            }
            catch (Exception erro)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Mapa", "InitMap", $"{_appVersion} - {_currentPlatform}", erro));
                SendListErrors();
                Commom.RedToast("Não foi possível montar o mapa.");
            }
        }

        private async Task SetPinUser(IGeolocator locator)
        {
            try
            {
                using (UserDialogs.Instance.Loading(_loadingMessage))
                {
                    // Only the center fields change and the map is not moved, so the view stays on
                    // the store set by InitMap.
                    centerLatitude = latitudeUser;
                    centerLongitude = longitudeUser;
                                        
                    pin = new CustomPin
                    {
                        Type = PinType.Generic,
                        Position = new Position(centerLatitude, centerLongitude),
                        Label = "Você está aqui",
                        IconResource = greenIcon,
                        Centro = false
                    };
                    Mapa.Pins.Add(pin);
                    Mapa.CustomPins.Add(pin);

                    await SetPinStores(locator);
                }
            }
            catch (Exception erro)
            {
                // The error is recorded here and rethrown, so InitMap's catch adds a second entry,
                // sends the list and shows the toast.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Mapa", "InitMap", $"{_appVersion} - {_currentPlatform}", erro));
                throw erro;
            }
        }

        private async Task SetPinStores(IGeolocator locator)
        {
            try
            {
                foreach (var lojaItem in lojasCollection)
                {
                    // These assignments reuse the class fields as scratch space, replacing the
                    // values received at navigation.
                    logradouro = Util.MontarLogradouroMapa(lojaItem.Endereco);

                    // double.Parse throws on an empty or non-numeric coordinate string, which
                    // stops the loop; pins already added for earlier stores remain on the map.
                    latitude = double.Parse(lojaItem.Endereco.Latitude);
                    longitude = double.Parse(lojaItem.Endereco.Longitude);

                    if (latitude == 0 || longitude == 0)
                    {
                        endereco = Util.MontarEnderecoMapa(lojaItem.Endereco);
                        var posF = (await locator.GetPositionsForAddressAsync(endereco)).FirstOrDefault();
                        if (posF != null)
                        {
                            latitude = posF.Latitude;
                            longitude = posF.Longitude;
                        }
                    }

                    pin = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = new Position(latitude, longitude),
                        Label = lojaItem.Nome,
                        Address = logradouro,
                        IconResource = blueIcon
                    };

                    // Position compares by value, so a store sitting exactly on an existing pin is
                    // skipped. For example, a store at (-23.55, -46.63) gets no blue pin when the
                    // red center pin is already at (-23.55, -46.63).
                    if (!Mapa.Pins.Any(x => x.Position == pin.Position))
                    {
                        Mapa.CustomPins.Add(pin);
                        Mapa.Pins.Add(pin);
                    }
                }
            }
            catch (Exception erro)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Mapa", "SetPinStores", $"{_appVersion} - {_currentPlatform}", erro));
                throw erro;
            }
        }
    }
}
