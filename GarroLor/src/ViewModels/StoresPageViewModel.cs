using System;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using GarroLor.Classes;
using GarroLor.Custom;
using GarroLor.Models;
using Plugin.Geolocator.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarroLor.ViewModels
{
    /// <summary>
    /// Lists the partner stores for the filter sent by StoresFilterPage, or all of them when the
    /// menu opens this page directly, and opens the tapped store on the map.
    /// </summary>
    public class StoresPageViewModel : ViewModelBase
    {
        #region Commands

        public DelegateCommand<Loja> ItemTappedCommand { get; }
        public DelegateCommand<Loja> CopyAddressCommand { get; }

        #endregion

        #region Constructor

        public StoresPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Titulo = "Onde Comprar";
            ItemTappedCommand = new DelegateCommand<Loja>(AbrirMapa);
            CopyAddressCommand = new DelegateCommand<Loja>(CopiarEndereco);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Both callers send "ValidateGeoLocation"; coming back from the map sends nothing, so the
        /// list stays as it was.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("ValidateGeoLocation"))
                return;

            string estado = "", bairro = "", posicao = "", distancia = "0", apenasCashBack = "N", apenasDelivery = "N";
            int cidade = 0, atividade = -1;

            if (Commom.DoIHaveConnection())
            {
                try
                {
                    // "true" comes from the menu (no filter): only the user's position is read here.
                    if (parameters.GetValue<string>("ValidateGeoLocation") == "true")
                    {
                        var mensagem = await ValidateGeoLocation();
                        if (mensagem.Length > 0)
                            Commom.Alert("Atenção", mensagem, _dialogService);
                    }
                    else
                    {
                        estado = parameters.GetValue<Estado>("estado").Sigla;
                        cidade = parameters.GetValue<Cidade>("cidade").Codigo;
                        bairro = parameters.GetValue<Bairro>("bairro").Nome;
                        atividade = parameters.GetValue<RamoAtividade>("atividade").Codigo;
                        apenasCashBack = parameters.GetValue<string>("apenascashback");
                        apenasDelivery = parameters.GetValue<string>("apenasdelivery");
                        Position = parameters.GetValue<Position>("geolocalizacao");

                        // The radius only filters when the user's position is known: "lat,lng".
                        double raio = parameters.GetValue<double>("raio");
                        if (raio > 0 && Position.Latitude != 0 && Position.Longitude != 0)
                        {
                            posicao = Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + Position.Longitude.ToString(CultureInfo.InvariantCulture);
                            distancia = ((int)raio).ToString();
                        }
                    }

                    using (UserDialogs.Instance.Loading(_loadingMessage))
                    {
                        await Task.Run(() => GetLojas(estado, cidade, bairro, atividade, posicao, distancia, "N", apenasCashBack, apenasDelivery));
                    }

                    if (LojasCollection.Count == 0)
                        Commom.OrangeToast("Não foram encontradas lojas.");
                }
                catch (Exception)
                {
                    SendListErrors();
                    Commom.RedToast("Não foi possível recuperar as lojas.");
                }
            }
            else
                Commom.Alert(_noInternetTitle, _noInternetMessage, _dialogService);
        }

        /// <summary>
        /// Centres the map on the tapped store (red pin) and shows the other listed stores and the
        /// user, when the position is known.
        /// </summary>
        private async void AbrirMapa(Loja loja)
        {
            if (loja == null)
                return;

            var parametros = new NavigationParameters
            {
                { "loja", loja.Nome },
                { "endereco", Util.MontarEnderecoMapa(loja.Endereco) },
                { "logradouro", Util.MontarLogradouroMapa(loja.Endereco) },
                { "url", loja.Url },
                { "url_delivery", loja.UrlDelivery },
                { "latitude", loja.Endereco.Latitude },
                { "longitude", loja.Endereco.Longitude },
                { "latitude_user", Position?.Latitude ?? 0 },
                { "longitude_user", Position?.Longitude ?? 0 },
                { "lojas", LojasCollection },
                { "tipo", "storecenter" }
            };

            await _navigationService.NavigateAsync(Device.RuntimePlatform == Device.iOS ? "MapsiOSPage" : "MapsPage", parametros);
        }

        private async void CopiarEndereco(Loja loja)
        {
            await Clipboard.SetTextAsync(Util.MontarEnderecoMapa(loja.Endereco));
            Commom.GreenToast("Endereço copiado com sucesso.");
        }

        #endregion
    }
}
