/*
 * Shows the alert list passed in through navigation, with a caption naming the first day covered.
 * The constructor fixes that day once from Configuracao.QtdeDiasSMS. OnNavigatedTo fills the bound
 * collection, shows the frame and reports the status message of the result.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using GarroLor.Classes;
using GarroLor.Models;
using Prism.Navigation;
using Prism.Services;
using static GarroLor.Models.Acesso;

namespace GarroLor.ViewModels
{
    public class AlertsPageViewModel : ViewModelBase
    {

		#region Field members

        private bool _frameIsVisible;

        private ObservableCollection<Alerta> _alertasCollection;

        private Alertas _alertas;

        private string _totalAlertas;

        private readonly string dataInicial;
        #endregion

        #region Bound Properties

        public bool FrameIsVisible
        {
            get => _frameIsVisible;
            set => SetProperty(ref _frameIsVisible, value);
        }

        public ObservableCollection<Alerta> AlertasCollection
        {
            get => _alertasCollection;
            set => SetProperty(ref _alertasCollection, value);
        }

        public Alertas Alertas
        {
            get => _alertas;
            set => SetProperty(ref _alertas, value);
        }

        public string TotalAlertas
        {
            get => _totalAlertas;
            set => SetProperty(ref _totalAlertas, value);
        }
        #endregion

        #region Constructors

        public AlertsPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            _totalAlertas = string.Empty;
            Configuracao = Acesso.Configuracao;

            // Counts QtdeDiasSMS days back from today, so "30" gives the date thirty days earlier.
            // A non-numeric value makes int.Parse throw, and the view model cannot be built.
            DateTime dtInicial = DateTime.Today;
            dtInicial = dtInicial.AddDays(-int.Parse(Configuracao.QtdeDiasSMS));                                    
            // InvariantCulture keeps "/" as the separator whatever the device culture is. With a
            // four-digit year the text is already 10 characters long, so Substring(0, 10) leaves
            // it unchanged.
            dataInicial = dtInicial.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture).Substring(0, 10);

            Titulo = "Alertas";
        }

        #endregion

        #region Overrides

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _dataAccess.SetCurrentPage("alerts");
            
            // The "result" entry is read only when "alertas" is present, and both are cast
            // directly, so a missing "result" or a value of another type makes this method fail.
            if (parameters.ContainsKey("alertas"))
            {
                List<Alerta> _alertas = (List<Alerta>)parameters["alertas"];
                Alertas result = (Alertas)parameters["result"];

                AlertasCollection = new ObservableCollection<Alerta>(_alertas);

                FrameIsVisible = true;
                TotalAlertas = "Alertas recebidos desde " + dataInicial;
                Commom.GreenToast(result.Status.Mensagem, "Alertas recuperados com sucesso.", 2);
            }
        }

        #endregion

    }
}
