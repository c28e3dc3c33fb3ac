/*
 * Shows the gallery items of one category, loaded from the server with thumbnail URLs taken from
 * each item's lowest-ordered image. ListGaleriaItem keeps the full loaded list. Items is rebuilt
 * from it by a text search and by a favourites toggle checked against the local database, so the
 * view always shows the latest subset. Each of these builds from the full list, so a search does
 * not keep the favourites filter, and IsFiltrado and the icon stay as they were. Tapping an item
 * pushes its detail page.
 */
using Acr.UserDialogs;
using TellaRa.Data;
using TellaRa.Model;
using TellaRa.Util;
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using Plugin.Media;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Input;
using Xamarin.Forms;

namespace TellaRa.ViewModel
{
    public class GaleriaViewModel : NotificationBase
    {
        private readonly BaseRestService _baseRestService;
        private readonly INavigation _navigation;
        /// <summary>
        /// The full list for the category, never narrowed; search and filter read from it and write
        /// their result to Items.
        /// </summary>
        public List<GaleriaItem> ListGaleriaItem;
        /// <summary>
        /// True while Items shows favourites only; only the Filtrar command switches it.
        /// </summary>
        public bool IsFiltrado { get; set; }

        public GaleriaViewModel(GaleriaCategoria galeriaCategoria, INavigation navigation)
        {
            _baseRestService = new BaseRestService();
            _navigation = navigation;
            // Loading is fire-and-forget; ListGaleriaItem is null until it completes, and search or
            // filter used earlier leave the gallery as it is.
            CarregarItens(galeriaCategoria);
            // The outline icon matches IsFiltrado starting as false.
            IconeFiltroFavorito = "ic_favorite_border_w.png";
        }

        /// <summary>
        /// async void: any failure leaves the gallery empty and is reported in an alert.
        /// </summary>
        private async void CarregarItens(GaleriaCategoria galeriaCategoria)
        {
            try
            {
                // The category Id goes into the route path. A null category throws before the
                // first await, still inside the try, so it ends in the alert.
                var result = await _baseRestService.GetAsync($"GaleriaItem/ObterPorCategoria/{galeriaCategoria.Id}", "");
                if (result != null && (result.StatusCode == System.Net.HttpStatusCode.OK && result.ResponseStatus == ResponseStatus.Completed))
                {
                    ListGaleriaItem = JsonConvert.DeserializeObject<BaseResponse<List<GaleriaItem>>>(result.Content).Data;
                    foreach (var item in ListGaleriaItem)
                    {
                        if (item.ListGaleriaItemImagems.Count > 0)
                        {
                            // The smallest Ordem wins, as in the favourites gallery. Items without
                            // images keep their deserialized Url.
                            var itemGaleria = item.ListGaleriaItemImagems.OrderBy(x => x.Ordem).First();
                            item.Url = Constants.GetUrl(@"Storage/PathThumb/" + itemGaleria.Imagem);
                        }
                    }

                    // Items is set only on success; after a failure it stays null and
                    // ListGaleriaItem stays null, so search and filter do nothing.
                    Items = new FlowObservableCollection<object>(ListGaleriaItem);
                }
                else
                    await UserDialogs.Instance.AlertAsync("Não foi possível carregar a galeria.", "Erro", "Ok");

            }
            catch
            {
                await UserDialogs.Instance.AlertAsync("Não foi possível carregar a galeria.", "Erro", "Ok");
            }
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

        private string _iconeFiltroFavorito;
        public string IconeFiltroFavorito
        {
            get
            {
                return _iconeFiltroFavorito;
            }
            set
            {
                _iconeFiltroFavorito = value;
                Notificar(nameof(IconeFiltroFavorito));
            }
        }

        private string _search;

        /// <summary>
        /// Setting Search raises no notice and filters nothing; the text is only applied when
        /// SearchCommand runs.
        /// </summary>
        public string Search
        {
            get
            {
                return _search;
            }

            set
            {
                _search = value;
            }
        }
        #region Eventos

        /// <summary>
        /// Unlike the other commands, this getter returns a new Command on each read.
        /// </summary>
        public Command SearchCommand
        {
            get
            {
                return new Command(() =>
                {
                    var keyword = (_search ?? string.Empty).ToLower();
                    // Case-insensitive match on description or reference; an item without one is
                    // matched on the other. Before the list has loaded there is nothing to search.
                    if (ListGaleriaItem == null)
                        return;
                    // For example, keyword "abc" matches an item with reference "ABC-12". An empty
                    // keyword matches every item with a non-null description or reference, so
                    // clearing the search brings those back. Items with both null are dropped.
                    var linqResult = ListGaleriaItem.Where(c => c.Descricao?.ToLower().Contains(keyword) == true || c.Referencia?.ToLower().Contains(keyword) == true).ToList();
                    Items = new FlowObservableCollection<object>(linqResult);
                });
            }
        }

        private ICommand _onFiltrarCommand;
        public ICommand Filtrar
        {
            get
            {
                return _onFiltrarCommand ?? (_onFiltrarCommand = new Command(async () =>
                {
                    // Toggles between favourites only and the full list, keeping the icon and
                    // IsFiltrado in step; before the list has loaded there is nothing to toggle.
                    if (ListGaleriaItem == null)
                        return;
                    // IsFiltrado and the icon change before the database lookup is awaited, so the
                    // icon switches at once. A second tap during the await takes the else branch.
                    if (!IsFiltrado)
                    {
                        IsFiltrado = true;
                        IconeFiltroFavorito = "ic_favorite_w.png";
                        var listaFavorito = await AppConstants.Instance.Database.BuscarGaleriaItemsAsync();
                        // Only Id is compared against the stored favourites, and the filter starts
                        // from the full list, so any search text is ignored.
                        var linqResult2 = ListGaleriaItem.Where(p => listaFavorito.Any(f => f.Id == p.Id)).ToList();
                        Items = new FlowObservableCollection<object>(linqResult2);
                    }
                    else
                    {
                        IconeFiltroFavorito = "ic_favorite_border_w.png";
                        IsFiltrado = false;
                        // Restores the full category list, discarding any search result.
                        Items = new FlowObservableCollection<object>(ListGaleriaItem);
                    }
                }
                ));
            }
        }

        private ICommand _onclickCommand;

        public ICommand OnClickCommand
        {
            get
            {
                return _onclickCommand ?? (_onclickCommand = new Command(async (sender) =>
                {
                    // Same direct cast as in the favourites gallery; a parameter that is not a
                    // GaleriaItem throws.
                    var galeriaItem = (GaleriaItem)sender;
                    await _navigation.PushAsync(new View.ItemDetalhePage(galeriaItem));
                }
            ));
            }
        }

        #endregion
    }
}
