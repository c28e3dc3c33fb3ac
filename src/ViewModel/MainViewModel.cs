/*
 * Backs the home screen. The constructor starts two loads, gallery categories and then active
 * banners. Each one GETs from its own REST service and deserializes the result. It gives every
 * item an image URL under Storage and a tap handler. It then replaces the bound
 * ObservableCollection, so the property setter notifies the view. Tapping a banner opens its
 * external URL when it has one, and tapping a category pushes a GaleriaPage for it. The remaining
 * commands push in-app pages or open external links through Device.OpenUri.
 */
using Acr.UserDialogs;
using TellaRa.Data;
using TellaRa.Model;
using TellaRa.Util;
using TellaRa.View;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TellaRa.ViewModel
{
    public class MainViewModel : NotificationBase
    {

        /// <summary>
        /// This instance is created here and used for both loads. It is separate from
        /// App.RestService, which the login flow uses.
        /// </summary>
        private readonly BaseRestService _baseRestService;
        /// <summary>
        /// Hold the last deserialized lists. They are filled before the observable collections are
        /// rebuilt from them.
        /// </summary>
        public List<Banner> ListBanner;
        public List<GaleriaCategoria> ListGaleria;

        #region Atributos
        private readonly INavigation _navigation;

        private int _position;
        private System.Collections.ObjectModel.ObservableCollection<Banner> _myItemsSource;
        private System.Collections.ObjectModel.ObservableCollection<GaleriaCategoria> _myCategoriaGaleria;
        /// <summary>
        /// Incremented once per tap by OnTapped and TapCommandGaleria respectively.
        /// </summary>
        int taps = 0;
        int tapsGaleria = 0;
        #endregion

        #region Comandos

        private ICommand _onOpenYoutubeCommand;
        public ICommand OnOpenYoutubeCommand => _onOpenYoutubeCommand ??
                                                (_onOpenYoutubeCommand = new Command(async () => await ExecuteOpenYoutubeCommand()));

        private ICommand _onOpenSobreCommand;
        public ICommand OnOpenSobreCommand => _onOpenSobreCommand ??
                                                (_onOpenSobreCommand = new Command(async () => await ExecuteOpenSobreCommand()));

        private ICommand _onOpenContatoCommand;
        public ICommand OnOpenContatoCommand => _onOpenContatoCommand ??
                                        (_onOpenContatoCommand = new Command(async () => await ExecuteOpenContatoCommand()));

        private ICommand _onOpenInstagramCommand;
        /// <summary>
        /// These lambdas call synchronous methods, so the link opens during the command's own
        /// execution.
        /// </summary>
        public ICommand OnOpenInstagramCommand => _onOpenInstagramCommand ??
                                        (_onOpenInstagramCommand = new Command(async () => ExecuteOpenInstagramCommand()));

        private ICommand _onOpenFacebookCommand;
        public ICommand OnOpenFacebookCommand => _onOpenFacebookCommand ??
                                                 (_onOpenFacebookCommand = new Command(async () => ExecuteOpenFacebookCommand()));

        private ICommand _onOpenSiteCommand;
        public ICommand OnOpenSiteCommand => _onOpenSiteCommand ??
                                                 (_onOpenSiteCommand = new Command(() => ExecuteOpenSiteCommand()));

        private ICommand _onOpenBlogCommand;
        public ICommand OnOpenBlogCommand => _onOpenBlogCommand ??
                                                  (_onOpenBlogCommand = new Command(async () => ExecuteOpenBlogCommand()));
        #endregion

        #region Propriedades
        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                Notificar(nameof(Position));
            }
        }

        /// <summary>
        /// Replaced wholesale by CarregarBaners rather than filled item by item, so this setter's
        /// notification is what tells the view the list changed.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Banner> MyItemsSource
        {
            get { return _myItemsSource; }
            set
            {
                _myItemsSource = value;
                Notificar(nameof(MyItemsSource));
            }
        }

        /// <summary>
        /// Replaced wholesale by CarregarCategorias, the same way as MyItemsSource.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<GaleriaCategoria> CategoriaGaleria
        {
            get { return _myCategoriaGaleria; }
            set
            {
                _myCategoriaGaleria = value;
                Notificar(nameof(CategoriaGaleria));
            }
        }
        #endregion


        #region Construtor
        public MainViewModel(INavigation navigation)
        {
            _navigation = navigation;
            _baseRestService = new BaseRestService();


            // Both collections start empty, so bindings have a non-null source before the requests
            // finish.
            MyItemsSource = new System.Collections.ObjectModel.ObservableCollection<Banner>();
            CategoriaGaleria = new System.Collections.ObjectModel.ObservableCollection<GaleriaCategoria>();

            // Both loaders are async void. Each runs to its first await and returns, so the
            // constructor finishes without waiting. The two requests overlap, and whichever
            // answers first updates its collection first.
            CarregarCategorias();

            CarregarBaners();
        }


        #endregion

        #region Commands

        private async Task ExecuteOpenYoutubeCommand()
        {
            await _navigation.PushAsync(new YouTubePage());
        }

        private async Task ExecuteOpenSobreCommand()
        {
            // Opens the company page in an in-app browser page with the given title.
            await _navigation.PushAsync(new InAppBrowserCode("http://www.furniture-store.example/pt/company", "Sobre a Marca Cyvomex", true));
          
        }

        private async Task ExecuteOpenContatoCommand()
        {
            await _navigation.PushAsync(new InAppBrowserCode("http://www.furniture-store.example/pt/contacts", "Contato", true));
        }

        private void ExecuteOpenInstagramCommand()
        {

            Device.OpenUri(new Uri("https://www.instagram.com/examplestore_official/"));
        }

        private void ExecuteOpenFacebookCommand()
        {

            // Tries the Facebook app's URI scheme first and falls back to the web page if opening
            // it throws.
            try
            {
                Device.OpenUri(new Uri("fb://page/000000000000000/"));
            }
            catch (Exception)
            {
                Device.OpenUri(new Uri("https://www.facebook.com/examplestore/"));
                
            }
        }

        private void ExecuteOpenSiteCommand()
        {
            Device.OpenUri(new Uri("http://www.furniture-store.example/"));
        }

        private void ExecuteOpenBlogCommand()
        {
            Device.OpenUri(new Uri("https://blog.furniture-store.example/"));
        }

        #endregion

        #region Metodos de requisição ao servidor

        private async void CarregarBaners()
        {

            // Any exception, including a failed request or unreadable JSON, is swallowed.
            // MyItemsSource then keeps its previous contents, which is empty on the first load.
            try
            {

                var response = await _baseRestService.GetAsync("Banner/Ativos", string.Empty, true);

                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK &&
                        response.ResponseStatus == ResponseStatus.Completed)
                    {
                        // The banner endpoint's body is read as a bare JSON array. The category
                        // endpoint's body is read as a BaseResponse whose Data holds the list.
                        ListBanner = JsonConvert.DeserializeObject<List<Banner>>(response.Content);

                        foreach (var item in ListBanner)
                        {
                            // For example, NomeImagem "a.jpg" yields
                            // Constants.GetUrl("Storage/a.jpg").
                            item.Url = Constants.GetUrl("Storage/" + item.NomeImagem);
                            // OnTapped casts its sender back to Banner, so the item must raise the
                            // tap with itself as sender.
                            item.TapClickEventHandler = OnTapped;
                        }

                        MyItemsSource = new System.Collections.ObjectModel.ObservableCollection<Banner>(ListBanner);
                    }
                }

            }
            catch
            {

            }
        }

        private async void CarregarCategorias()
        {

            try
            {

                // Same request, status checks and silent failure as the banner load, against the
                // "GaleriaCategoria" resource.
                var response = await _baseRestService.GetAsync("GaleriaCategoria", string.Empty, true);

                if (response != null)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.OK &&
                        response.ResponseStatus == ResponseStatus.Completed)
                    {
                        var result = JsonConvert.DeserializeObject<BaseResponse<List<GaleriaCategoria>>>(response.Content);

                        ListGaleria = result.Data;


                        foreach (var item in ListGaleria)
                        {
                            // Cover thumbnails come from a separate folder: ImgCapa "x.png" yields
                            // Constants.GetUrl("Storage/PathThumb/x.png").
                            item.Url = Constants.GetUrl("Storage/PathThumb/" + item.ImgCapa);
                            item.TapClickEventHandler = TapCommandGaleria;
                        }

                        CategoriaGaleria = new System.Collections.ObjectModel.ObservableCollection<GaleriaCategoria>(ListGaleria);

                    }
                }

            }
            catch
            {

            }
        }

        #endregion

        #region TapClickEventHandler

        void OnTapped(object sender, EventArgs e)
        {
            taps++;

            // The direct cast throws if the sender is some other type, while a null sender stays
            // null and is handled by the check below.
            var banner = (Banner)sender;

            if (banner != null)
            {


                // Only a non-null, non-empty UrlExterna is opened, so a banner without one does
                // nothing on tap.
                if (banner.UrlExterna != null && !banner.UrlExterna.Equals(string.Empty))
                {
                    Device.OpenUri(new Uri(banner.UrlExterna));
                }
            }
        }

        private void TapCommandGaleria(object sender, EventArgs e)
        {
            tapsGaleria++;

           GaleriaCategoria galCategoria = (GaleriaCategoria)sender;

            // PushAsync is not awaited, so the handler returns before the navigation finishes.
            _navigation.PushAsync(new GaleriaPage(galCategoria));
        }
        #endregion
    }
}
