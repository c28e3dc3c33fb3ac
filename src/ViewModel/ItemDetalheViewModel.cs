/*
 * Prepares the data and actions for a gallery item's detail screen. The constructor copies the
 * item's images and seals into observable lists, resolves their storage URLs and attaches tap
 * handlers. It also fills a Shared payload with full-size image sources and title-plus-description
 * text. Image taps push a zoom page and seal taps push a popup. Commands open the data-sheet or
 * assembly PDFs, open an external link, send the share message, or toggle the favourite flag
 * stored in the local database. The favourite state is read asynchronously after construction, so
 * FavoritoSrc stays null until that lookup finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using TellaRa.Model;
using TellaRa.Util;
using TellaRa.View;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using EventHandler = System.EventHandler;

namespace TellaRa.ViewModel
{
    public class ItemDetalheViewModel : NotificationBase
    {

        private readonly GaleriaItem _galeriaItem;
        private readonly INavigation _navigation;

        private ObservableCollection<GaleriaItemImagem> _myImagensItem;
        private ObservableCollection<Selo> _myImagensSelo;
        private int _position;
        private string _descricao;
        private string _titulo;
        private int tapsSelo;

        public ObservableCollection<GaleriaItemImagem> ImagensItem
        {
            get { return _myImagensItem; }
            set
            {
                _myImagensItem = value;
                Notificar("ImagensItem");
            }
        }


        public ObservableCollection<Selo> ImagensSelo
        {
            get { return _myImagensSelo; }
            set
            {
                _myImagensSelo = value;
                Notificar("ImagensSelo");
            }
        }


        public int Position
        {
            get { return _position; }
            set
            {
                _position = value;
                Notificar("Position");
            }
        }
        /// <summary>
        /// Created in the constructor and filled while the images are read. It is the object passed
        /// to MessagingCenter by ShareCommand.
        /// </summary>
        public Shared shared { get; set; }
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                Notificar("Descricao");
            }
        }
        public string Titulo
        {
            get { return _titulo; }
            set
            {
                _titulo = value;
                Notificar("Titulo");
            }
        }

        public ItemDetalheViewModel(GaleriaItem galeriaItem, INavigation navigation)
        {

            _navigation = navigation;
            _galeriaItem = galeriaItem;

            shared = new Shared();

            var listGaleriaItemImages = new List<GaleriaItemImagem>();
            var listSelos = new List<Selo>();
            foreach (var galeriaItemImagem in galeriaItem.ListGaleriaItemImagems)
            {
                // The displayed carousel uses the 1024x500 storage path, while the share list
                // built below uses the plain storage path for the same file.
                galeriaItemImagem.Url = Constants.GetUrl("Storage/1024x500/" + galeriaItemImagem.Imagem);
                // The model object carries the handler, so the view raises the tap with the image
                // itself as sender, and OnTapped casts it back.
                galeriaItemImagem.TapClickEventHandler = OnTapped;
                listGaleriaItemImages.Add(galeriaItemImagem);

                ImageSource imagem = ImageSource.FromUri(new Uri(Constants.GetUrl("Storage/" + galeriaItemImagem.Imagem)));
                shared.Imagens.Add(imagem);

            }
            // intanciando galeriaItemImagemCollection
            ImagensItem = new ObservableCollection<GaleriaItemImagem>(listGaleriaItemImages);

            foreach (var selo in galeriaItem.ListSelos)
            {
                selo.Url = Constants.GetUrl("Storage/PathThumb/" + selo.Imagem);
                // Seals get their own handler, which opens a popup instead of the zoom page.
                selo.TapClickEventHandler = TapCommandSelo;
                listSelos.Add(selo);
            }
            ImagensSelo = new ObservableCollection<Selo>(listSelos);
            Descricao = galeriaItem.Descricao;
            Titulo = galeriaItem.Titulo;

            Share = new Command(ShareCommand);


            // The share text is the title, a blank line, then the description. For example, "Mesa"
            // and "Madeira" give "Mesa\n\n Madeira".
            shared.Descricao = galeriaItem.Titulo + "\n\n " + galeriaItem.Descricao; 



            Constants.Token = "YOUR_API_TOKEN";
            Task.Run(() =>
            {
                // The database lookup runs on the main thread after the constructor returns. Until
                // it completes, Favorito is false and FavoritoSrc is null.
                Device.BeginInvokeOnMainThread(async () =>
                {

                    var prop = await AppConstants.Instance.Database.BuscarGaleriaItemPorIdAsync(_galeriaItem.Id);
                    // Any stored row for this item's Id counts as a favourite.
                    Favorito = prop == null ? false : true;
                    FavoritoSrc = Favorito == true ? "ic_favorite_red.png" : "ic_favorite_border.png";
                    // Favorito has no notifying setter, so only the icon path is announced to
                    // bindings.
                    Notificar("FavoritoSrc");
                });

            });
        }

        public bool Favorito { get; set; }
        public string FavoritoSrc { get; set; }


        private void OnTapped(object sender, EventArgs e)
        {
            // A direct cast, which relies on the sender being the GaleriaItemImagem whose handler
            // the constructor set.
            var galeriaItemImagem = (GaleriaItemImagem)sender;
            // A null or empty image name opens nothing.
            if (galeriaItemImagem != null && galeriaItemImagem.Imagem != null && !galeriaItemImagem.Imagem.Equals(string.Empty))
            {

                _navigation.PushAsync(new ViewZoom(galeriaItemImagem.Imagem, Titulo));
            }
        }

        private void TapCommandSelo(object sender, EventArgs e)
        {
            tapsSelo++;
            var selo = (Selo)sender;
            // The selected seal is handed to the popup, which is pushed with animation enabled.
            _navigation.PushPopupAsync(new PoupUpSelo(selo), true);


        }

        /// <summary>
        /// Each command is created on its first read and cached, so repeated bindings get the same
        /// instance.
        /// </summary>
        private ICommand _onTapCommandWarehouseSketchup;
        public ICommand TapCommandWarehouseSketchup
        {
            get
            {
                return _onTapCommandWarehouseSketchup
                    ?? (_onTapCommandWarehouseSketchup = new Command(() =>
                    {
                        ExecuteOnTapCommandWarehouseSketchup();
                    }));
            }
        }
        private ICommand _onTapCommandManual;
        public ICommand TapCommandManual
        {
            get
            {
                return _onTapCommandManual
                    ?? (_onTapCommandManual = new Command(() =>
                    {
                        ExecuteOnTapCommandManual();
                    }));
            }
        }
        private ICommand _onTapCommandFichaTecnica;
        public ICommand TapCommandFichaTecnica
        {
            get
            {
                return _onTapCommandFichaTecnica
                    ?? (_onTapCommandFichaTecnica = new Command(() =>
                    {
                        ExecuteTapCommandFichaTecnica();
                    }));
            }
        }
        private ICommand _onTapCommandFavorito;
        public ICommand TapCommandFavorito
        {
            get
            {
                return _onTapCommandFavorito
                    ?? (_onTapCommandFavorito = new Command(() =>
                    {
                        ExecuteTapCommandFavorito();
                    }));
            }
        }

        /// <summary>
        /// Flips the flag in memory, updates the icon, then saves the item when it becomes a
        /// favourite and deletes it otherwise. The database calls are not awaited, so the icon
        /// changes before storage finishes.
        /// </summary>
        private void ExecuteTapCommandFavorito()
        {
            Favorito = Favorito == true ? false : true;
            FavoritoSrc = Favorito == true ? "ic_favorite_red.png" : "ic_favorite_border.png";
            Notificar("FavoritoSrc");

            if (Favorito)
                AppConstants.Instance.Database.SalvarGaleriaItemAsync(_galeriaItem);
            else
                AppConstants.Instance.Database.DeleteGaleriaItemAsync(_galeriaItem);
        }

        public Command Share { get; set; }

        void ShareCommand()
        {
            // The Shared instance is the message sender, so subscribers to "Share" with sender
            // type Shared receive the images and text.
            MessagingCenter.Send(shared, "Share");
        }


        private void ExecuteTapCommandFichaTecnica()
        {
            // The file name combines a prefix with the item Id. For example, Id 42 gives
            // "Ficha_42", which keeps it distinct from the manual's "Manual_42".
            PdfDocEntity pdfDocEntity = new PdfDocEntity
            {
                Url = _galeriaItem.UrlFichaTecnica,
                FileName = "Ficha_" + _galeriaItem.Id
,
                Titulo = _galeriaItem.Titulo
            };


            if (pdfDocEntity != null)
            {
                try
                {

                    _navigation.PushAsync(new PdfDocumentView(pdfDocEntity));
                }
                catch { }
            }
        }

        private void ExecuteOnTapCommandManual()
        {
            // Same flow as the data-sheet command, but with the assembly-manual URL.
            PdfDocEntity pdfDocEntity = new PdfDocEntity
            {
                Url = _galeriaItem.UrlManualMontagem,
                FileName = "Manual_" + _galeriaItem.Id,
                Titulo = _galeriaItem.Titulo
            };


            if (pdfDocEntity != null)
            {
                try
                {

                    _navigation.PushAsync(new PdfDocumentView(pdfDocEntity));
                }
                catch { }
            }
        }

        private void ExecuteOnTapCommandWarehouseSketchup()
        {
            // Hands the link to the platform. The Uri constructor throws when the stored URL is
            // null or not a valid URI.
            Device.OpenUri(new Uri(_galeriaItem.UrlWarehouseSketchup));
        }
    }
}
