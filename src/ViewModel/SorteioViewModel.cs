/*
 * Holds the list of sorteios for a page. The constructor sets an empty collection and then starts
 * the load from the REST service's Sorteio resource without awaiting it, so the constructor
 * returns before any data arrives. A successful response replaces the whole collection through the
 * Itens setter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using RestSharp;
using TellaRa.Data;
using TellaRa.Model;
using Xamarin.Forms;

namespace TellaRa.ViewModel
{
    /// <summary>
    /// Lista dos sorteios, carregada do servidor ao abrir a página.
    /// </summary>
    public class SorteioViewModel : NotificationBase
    {
        private readonly INavigation _navigation;
        private ObservableCollection<Sorteio> _itens;

        public SorteioViewModel(INavigation navigation)
        {
            _navigation = navigation;
            // Set before the load starts, so bindings see an empty list rather than null while the
            // request is pending.
            Itens = new ObservableCollection<Sorteio>();
            CarregarSorteios();
        }

        public ObservableCollection<Sorteio> Itens
        {
            get { return _itens; }
            set
            {
                _itens = value;
                Notificar(nameof(Itens));
            }
        }

        /// <summary>
        /// async void: uma falha deixa a lista vazia.
        /// </summary>
        private async void CarregarSorteios()
        {
            try
            {
                var response = await App.RestService.GetAsync("Sorteio", string.Empty, true);
                if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.ResponseStatus == ResponseStatus.Completed)
                {
                    var result = JsonConvert.DeserializeObject<BaseResponse<List<Sorteio>>>(response.Content);
                    // A new collection replaces the old one instead of being filled item by item,
                    // so the setter's Notificar call announces the change, not the collection's
                    // own events.
                    Itens = new ObservableCollection<Sorteio>(result.Data);
                }
            }
            catch
            {
            }
        }
    }
}
