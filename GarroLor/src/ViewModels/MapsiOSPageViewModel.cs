/*
 * Sets up the same store map as the other map view model, but the store and user steps run
 * synchronously and no pin gets custom icons: every pin is PinType.Place with no IconResource.
 * InitMap centers on a store, geocoding its address when a coordinate is zero, then calls
 * SetPinUser or SetPinStores after its loading dialog has closed. InitUserMap centers on the
 * received point and adds the stores. SetPinStores never geocodes, so a store with a zero
 * coordinate gets no pin. The fields are shared scratch state, so after the store loop latitude,
 * longitude and logradouro hold the last store's values.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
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
    public class MapsiOSPageViewModel : ViewModelBase
    {        
        /// <summary>
        /// Static and shared across instances; it has to be assigned before a setup runs, or the
        /// first map call throws into the setup's catch.
        /// </summary>
        public static CustomMap Mapa { get; set; }
        private CustomPin _pin;
        private string loja = string.Empty;
        private string url = string.Empty;
        private string urlDelivery = string.Empty;
        private string endereco = string.Empty;
        private string logradouro = string.Empty;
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

        public MapsiOSPageViewModel() : base()
        {
            Titulo = "Onde Comprar - Mapa";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // Nothing happens without the "endereco" key; when it is present, every other
                // value is read from the same parameters.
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

                    // InitUserMap is synchronous, so an exception it rethrows reaches the catch
                    // below, unlike an exception from InitMap.
                    if (tipo == "storecenter")
                    {
                        // InitMap is async void, so it reports its own errors instead of
                        // rethrowing them to this try block.
                        InitMap();
                    }
                    else
                    {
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
                locator.DesiredAccuracy = 50;

                using (UserDialogs.Instance.Loading(_loadingMessage))
                {                    
                    centerLatitude = latitude;
                    centerLongitude = longitude;

                    // A zero in either coordinate triggers geocoding of endereco; with no match
                    // the center stays at zero.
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

                    // Centro is true only for this store pin; the user and store pins built below
                    // set it false or leave it unset.
                    _pin = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = new Position(centerLatitude, centerLongitude),
                        Label = loja,
                        Address = logradouro,
                        Centro = true,
                        Url = url,
                        UrlDelivery = urlDelivery
                    };
                    Mapa.Pins.Add(_pin);
                    // Pins and CustomPins get the same instance; SetPinStores checks Pins alone
                    // for duplicates.
                    Mapa.CustomPins.Add(_pin);                    
                }

                // This runs after the using block, so the loading dialog is already closed and
                // SetPinUser opens its own. Both user coordinates must be nonzero: for example,
                // (0, -46.6) skips the user pin.
                if (latitudeUser != 0 && longitudeUser != 0)
                {
                    SetPinUser(locator);
                }
                else
                { 
                    SetPinStores(locator);
                }
                

            }
            catch (Exception erro)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Mapa", "InitMap", $"{_appVersion} - {_currentPlatform}", erro));
                SendListErrors();
                Commom.RedToast("Não foi possível montar o mapa.");
            }            
        }

        private void InitUserMap()
        {            
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;

                using (UserDialogs.Instance.Loading(_loadingMessage))
                {
                    // The received coordinates are used as they are, with no geocoding fallback.
                    centerLatitude = latitude;
                    centerLongitude = longitude;

                    Mapa.MoveToRegion(
                        MapSpan.FromCenterAndRadius(
                            new Position(centerLatitude, centerLongitude),
                            Distance.FromMiles(0.2)));

                    _pin = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = new Position(centerLatitude, centerLongitude),
                        Label = "Você está aqui",
                        Centro = false,                        
                    };
                    Mapa.Pins.Add(_pin);
                    Mapa.CustomPins.Add(_pin);

                    SetPinStores(locator);
                }

            }
            catch (Exception erro)
            {
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Mapa", "InitMap", $"{_appVersion} - {_currentPlatform}", erro));
                // Rethrown to OnNavigatedTo, whose catch logs a second entry, sends the list and
                // shows the toast.
                throw erro;
            }
        }

        private void SetPinUser(IGeolocator locator)
        {
            try
            {                
                using (UserDialogs.Instance.Loading(_loadingMessage))
                {
                    // The map isn't moved, so the view stays on the store centered by InitMap.
                    centerLatitude = latitudeUser;
                    centerLongitude = longitudeUser;                                        

                    _pin = new CustomPin
                    {
                        Type = PinType.Place,
                        Position = new Position(centerLatitude, centerLongitude),
                        Label = "Você está aqui"
                    };
                    Mapa.Pins.Add(_pin);
                    Mapa.CustomPins.Add(_pin);

                    SetPinStores(locator);
                }
            }
            catch (Exception erro)
            {
                // Rethrown into InitMap's catch, which records the failure again and shows the
                // toast.
                ErrorList.Add(MensagemErrorFactory.NovaMensagemError("Mapa", "InitMap", $"{_appVersion} - {_currentPlatform}", erro));
                throw erro;
            }
        }
        
        private void SetPinStores(IGeolocator locator)
        {            
            try
            {
                foreach (var lojaItem in lojasCollection)
                {                                        
                    // Reuses the class fields for each store, replacing the values received at
                    // navigation.
                    logradouro = Util.MontarLogradouroMapa(lojaItem.Endereco);

                    // double.Parse throws on an empty or non-numeric string, ending the loop with
                    // earlier pins already on the map.
                    latitude = double.Parse(lojaItem.Endereco.Latitude);
                    longitude = double.Parse(lojaItem.Endereco.Longitude);

                    // Both coordinates must be nonzero: a store at (0, -46.6) is left off the map
                    // rather than geocoded.
                    if (latitude != 0 && longitude != 0)
                    {
                        _pin = new CustomPin
                        {
                            Type = PinType.Place,
                            Position = new Position(latitude, longitude),
                            Label = lojaItem.Nome,
                            Address = logradouro,
                            Centro = false
                        };                        

                        // Position compares by value, so a store at exactly the same point as an
                        // existing pin, such as the centered store itself, isn't added twice.
                        if (!Mapa.Pins.Any(x => x.Position == _pin.Position))
                        {
                            Mapa.Pins.Add(_pin);
                            Mapa.CustomPins.Add(_pin);
                        }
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
