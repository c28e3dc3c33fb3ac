/*
 * Shows the gallery items the user has marked as favourites. It loads every gallery item from the
 * server and gives each a thumbnail URL from its lowest-ordered image. It then keeps only the
 * items whose Id appears in the local database's favourites, and publishes them as Items for the
 * flow list. Loading starts in the constructor without being awaited, and tapping an item pushes
 * its detail page.
 */
using Acr.UserDialogs;
using TellaRa.Data;
using TellaRa.Model;
using TellaRa.Util;
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace TellaRa.ViewModel
{
    public class GaleriaFavoritoViewModel : NotificationBase
    {
        private readonly BaseRestService _baseRestService;
        private readonly INavigation _navigation;
        /// <summary>
        /// Public field that holds the favourites-only list once loading finishes; it is null until
        /// then.
        /// </summary>
        public List<GaleriaItem> ListGaleriaItem;

        public GaleriaFavoritoViewModel(INavigation navigation)
        {
            _baseRestService = new BaseRestService();
            _navigation = navigation;
            // Not awaited: the constructor returns at once, and Items stays null until the request
            // and database lookup complete.
            CarregarItens();
        }

        private FlowObservableCollection<object> _items;
        public FlowObservableCollection<object> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                Notificar(nameof(Items));
            }
        }

        /// <summary>
        /// async void: exceptions cannot reach the caller, so all of them are caught here, the
        /// list stays empty and an alert tells of the failure.
        /// </summary>
        private async void CarregarItens()
        {
            try
            {
                var result = await _baseRestService.GetAsync("GaleriaItem", "");
                if (result != null && (result.StatusCode == System.Net.HttpStatusCode.OK && result.ResponseStatus == ResponseStatus.Completed))
                {
                    ListGaleriaItem = JsonConvert.DeserializeObject<BaseResponse<List<GaleriaItem>>>(result.Content).Data;
                    foreach (var item in ListGaleriaItem)
                    {
                        if (item.ListGaleriaItemImagems.Count > 0)
                        {
                            // The thumbnail is the image with the smallest Ordem; images with
                            // Ordem 2, 0, 1 give the one with 0. An item with no images keeps
                            // whatever Url it was deserialized with.
                            var itemGaleria = item.ListGaleriaItemImagems.OrderBy(x => x.Ordem).First();
                            item.Url = Constants.GetUrl(@"Storage/PathThumb/" + itemGaleria.Imagem);
                        }
                    }

                    // Favourites come from the local database, not the server. The lookup only
                    // runs after a successful server reply.
                    var listaFavorito = await AppConstants.Instance.Database.BuscarGaleriaItemsAsync();
                    // Only Id is compared, so a favourite the server no longer returns is not
                    // shown. Each item scans the whole favourites list.
                    ListGaleriaItem = ListGaleriaItem.Where(p => listaFavorito.Any(f => f.Id == p.Id)).ToList();
                    Items = new FlowObservableCollection<object>(ListGaleriaItem);
                }
                else
                    await UserDialogs.Instance.AlertAsync("Não foi possível carregar os favoritos.", "Erro", "Ok");

            }
            catch
            {
                await UserDialogs.Instance.AlertAsync("Não foi possível carregar os favoritos.", "Erro", "Ok");
            }
        }

        #region Eventos

        private ICommand _onclickCommand;

        public ICommand OnClickCommand
        {
            get
            {
                return _onclickCommand ?? (_onclickCommand = new Command(async (sender) =>
                {
                    // The command parameter is cast directly, so a parameter that is not a
                    // GaleriaItem throws here.
                    var galeriaItem = (GaleriaItem)sender;
                    await _navigation.PushAsync(new View.ItemDetalhePage(galeriaItem));
                }
                ));
            }
        }

        #endregion
    }
}
