/*
 * Walks the screens of a signed-in app: the home banners and carousel, gallery search and
 * favourite filter, item detail, zoom gestures, favourites, catalogue and draws. Pages are built
 * inside Executar and pushed with Abrir, and their view models are taken with Em. Results are read
 * from the page tree (Achar, FindByName), the Saida log, the local Database and downloaded files.
 * ComServidor with SemConexao checks that failed loads show alerts and leave search and the filter
 * working.
 */
using System.IO;
using System.Linq;
using System.Threading;
using DLToolkit.Forms.Controls;
using SuaveControls.DynamicStackLayout;
using TellaRa.Behaviors;
using TellaRa.Model;
using TellaRa.Util;
using TellaRa.View;
using TellaRa.ViewModel;
using Xamarin.Forms;
using Xunit;
using static TellaRa.Tests.Ambiente;

namespace TellaRa.Tests
{
    public class NavegacaoTests
    {
        /// <summary>
        /// Pushes onto the current page's navigation and returns the same instance, so
        /// construction, pushing and use fit in one expression.
        /// </summary>
        static T Abrir<T>(T pagina) where T : Page
        {
            Executar(() => Atual().Navigation.PushAsync(pagina));
            return pagina;
        }

        /// <summary>
        /// Opens the gallery of the item's category, found by integer division: items 11 and 12 are
        /// in category 1, and item 21 is in category 2. It then waits for the list and returns the
        /// item with that id, where Single fails if the item is absent or repeated.
        /// </summary>
        static GaleriaItem Item(int id)
        {
            var vm = Em<GaleriaViewModel>(Abrir(Executar(() => new GaleriaPage(new GaleriaCategoria { Id = id / 10 }))));
            Esperar(() => vm.ListGaleriaItem != null);
            return vm.ListGaleriaItem.Single(i => i.Id == id);
        }

        [Fact]
        public void HomeMostraBannersELinhasERodaOCarrossel()
        {
            Entrar();
            var home = (MasterDetailPageMainDetail)Atual();
            var vm = Em<MainViewModel>(home);
            // Waits for both lists in full, two banners and two categories, before reading either.
            Esperar(() => vm.MyItemsSource.Count == 2 && vm.CategoriaGaleria.Count == 2);

            Assert.Equal(Constants.GetUrl("Storage/banner_lancamentos.jpg"), vm.MyItemsSource[0].Url);
            // The layout holds one child per category.
            Assert.Equal(2, Achar<DynamicStackLayout>(home).Children.Count);
            // The carousel shows one indicator per banner, with the first one selected.
            Assert.Equal(new[] { "selected_circle.png", "unselected_circle.png" },
                Executar(() => Achar<CarouselIndicators>(home).Children.Cast<Image>().Select(i => ((FileImageSource)i.Source).File).ToArray()));
            // The renderer shows the first banner once the items arrive; the rotation goes on from there.
            var carrossel = home.FindByName<CarouselView>("Carousel");
            Executar(() => carrossel.CurrentItem = vm.MyItemsSource[0]);
            // The longer limit lets the rotation advance Position to 1.
            Esperar(() => vm.Position == 1, 8);
            // The renderer shows the second banner; during its wait the user swipes back to the
            // first, which alone moves on, after its own interval.
            Executar(() => carrossel.CurrentItem = vm.MyItemsSource[1]);
            // Gives the second banner's wait time to start before the swipe.
            Thread.Sleep(200);
            Executar(() =>
            {
                carrossel.Position = 0;
                carrossel.CurrentItem = vm.MyItemsSource[0];
            });
            Thread.Sleep(3500);
            // Position is still 0 about 3.7 s after the swipe, so the move scheduled for the
            // second banner did not fire and the first banner's own interval has not run out yet.
            Assert.Equal(0, vm.Position);
            Esperar(() => vm.Position == 1, 2);

            Executar(() => vm.MyItemsSource[0].TapCommand.Execute(null));
            Executar(() => vm.MyItemsSource[1].TapCommand.Execute(null));
            Executar(() => vm.OnOpenInstagramCommand.Execute(null));
            Assert.Contains("[Abrir] http://www.furniture-store.example/pt/lancamentos", Saida);
            // Both banners are tapped, but only one store link opens, from the first banner.
            Assert.Single(Saida.Split('\n'), l => l.StartsWith("[Abrir] http://www.furniture-store.example"));
            Assert.Contains("[Abrir] https://www.instagram.com/", Saida);

            Executar(() => vm.OnOpenSobreCommand.Execute(null));
            // The about page opens inside the app and is popped before the next step.
            Assert.IsType<InAppBrowserCode>(Atual());
            Executar(() => Atual().Navigation.PopAsync());
            Executar(() => vm.OnOpenYoutubeCommand.Execute(null));
            Assert.IsType<YouTubePage>(Atual());
            Executar(() => Atual().Navigation.PopAsync());
            Executar(() => vm.CategoriaGaleria[0].TapCommandGaleria.Execute(null));
            Esperar(() => Atual() is GaleriaPage);
            // Tapping the first category opens its gallery, titled with the category name.
            Assert.Equal("Linha Estofados", Atual().Title);
        }

        [Fact]
        public void HomePedeUmaVezParaCompletarOCadastro()
        {
            // Signs in with the "Lojista" profile and the registration question pending, so the
            // home has something to ask.
            Entrar("Lojista", perguntarCadastro: true);

            // After the prompt, the app lands on CadastroLojaPage; the longer limit covers the
            // home's delay before asking.
            Esperar(() => Atual() is CadastroLojaPage, 9);
            Assert.Contains("[Alerta] Completar cadastro?", Saida);
            Assert.False(Constants.EstaAbrindoOApp);
        }

        [Fact]
        public void GaleriaPesquisaFiltraFavoritosEAbreOItem()
        {
            Entrar();
            var pagina = Abrir(Executar(() => new GaleriaPage(new GaleriaCategoria { Id = 1, Descricao = "Linha Estofados" })));
            var vm = Em<GaleriaViewModel>(pagina);
            // Items stays null until the load ends, hence the null-conditional count.
            Esperar(() => vm.Items?.Count == 2);
            Assert.Equal(Constants.GetUrl("Storage/PathThumb/aurora_1.jpg"), vm.ListGaleriaItem[0].Url);

            Executar(() => Achar<SearchBar>(pagina).Text = "est-205");
            // The search text narrows Items to item 12 alone.
            Assert.Equal(new[] { 12 }, vm.Items.Cast<GaleriaItem>().Select(i => i.Id));
            Executar(() => Achar<SearchBar>(pagina).Text = "");
            Assert.Equal(2, vm.Items.Count);
            Executar(() => Achar<SearchBar>(pagina).Text = "est-205");
            // Both an empty string and null restore the full list; null is tried right after a
            // narrowing search, so there is something to restore.
            Executar(() => Achar<SearchBar>(pagina).Text = null);
            Assert.Equal(2, vm.Items.Count);

            // A row in the local Database marks the item as a favourite, so switching the filter
            // on leaves one item and fills the icon; the second toggle brings back both.
            AppConstants.Instance.Database.SalvarGaleriaItemAsync(vm.ListGaleriaItem[0]).Wait();
            Executar(() => vm.Filtrar.Execute(null));
            Esperar(() => vm.Items.Count == 1);
            Assert.Equal("ic_favorite_w.png", vm.IconeFiltroFavorito);
            Executar(() => vm.Filtrar.Execute(null));
            Esperar(() => vm.Items.Count == 2);

            var lista = Achar<FlowListView>(pagina);
            // Taps the second row, which opens that item's detail titled with its name.
            Executar(() => lista.NotifyRowTapped(1, null));
            Esperar(() => Atual() is ItemDetalhePage);
            Assert.Equal("Poltrona Brisa", Atual().Title);
        }

        [Fact]
        public void GaleriaEFavoritosSemServidorAvisamEPesquisaEFiltroNaoQuebram()
        {
            Entrar();
            // Declared outside the block so the page is still at hand after the connection
            // returns.
            GaleriaPage pagina = null;
            ComServidor(SemConexao, () =>
            {
                pagina = Abrir(Executar(() => new GaleriaPage(new GaleriaCategoria { Id = 1 })));
                Esperar(() => Saida.Contains("[Alerta] Erro: Não foi possível carregar a galeria."));
                Abrir(Executar(() => new GaleriaFavoritosPage()));
                Esperar(() => Saida.Contains("[Alerta] Erro: Não foi possível carregar os favoritos."));
            });
            var vm = Em<GaleriaViewModel>(pagina);

            vm.Search = "aurora";
            Executar(() => vm.SearchCommand.Execute(null));
            Executar(() => vm.Filtrar.Execute(null));
            // Gives the commands time to finish before checking that the icon stayed on the border
            // state and that no "[Erro]" line was logged.
            Thread.Sleep(200);
            Assert.Equal("ic_favorite_border_w.png", vm.IconeFiltroFavorito);
            Assert.DoesNotContain("[Erro]", Saida);
        }

        [Fact]
        public void DetalheMostraImagensSelosEDocumentosEGuardaOFavorito()
        {
            Entrar();
            var item = Item(11);
            var pagina = Abrir(Executar(() => new ItemDetalhePage(item)));
            var vm = Em<ItemDetalheViewModel>(pagina);
            // The border icon means the detail has loaded and the item is not a favourite yet.
            Esperar(() => vm.FavoritoSrc == "ic_favorite_border.png");

            Assert.Equal(Constants.GetUrl("Storage/1024x500/aurora_2.jpg"), vm.ImagensItem[0].Url);
            Assert.Equal("Espuma D33", vm.ImagensSelo.Single().Titulo);

            Executar(() => vm.TapCommandFavorito.Execute(null));
            Esperar(() => AppConstants.Instance.Database.BuscarGaleriaItemPorIdAsync(11).Result != null);
            // The item is loaded again, so the second detail page starts from fresh data and has
            // to learn its favourite state from the database.
            item = Item(11);
            var denovo = Em<ItemDetalheViewModel>(Abrir(Executar(() => new ItemDetalhePage(item))));
            Esperar(() => denovo.FavoritoSrc == "ic_favorite_red.png");
            Executar(() => denovo.TapCommandFavorito.Execute(null));
            Esperar(() => AppConstants.Instance.Database.BuscarGaleriaItemPorIdAsync(11).Result == null);

            Executar(() => vm.Share.Execute(null));
            // The shared text carries the item's name and description and ends with its image
            // count.
            Assert.Contains("[Compartilhar]  | Sofá Aurora\n\n Sofá de três lugares com assento retrátil. |  | 2 imagem(ns)", Saida);

            Executar(() => vm.ImagensSelo[0].TapCommandSelo.Execute(null));
            Assert.IsType<PoupUpSelo>(Atual());
            // The seal popup closes when its content is tapped.
            Executar(() => { var popup = ((ContentPage)Atual()).Content; popup.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(popup); });
            Esperar(() => !(Atual() is PoupUpSelo));

            Executar(() => vm.ImagensItem[0].TapCommand.Execute(null));
            Assert.IsType<ViewZoom>(Atual());

            Executar(() => vm.TapCommandFichaTecnica.Execute(null));
            var pdf = Assert.IsType<PdfDocumentView>(Atual());
            Esperar(() => Achar<CustomWebView>(pdf).Uri != null);
            // The technical sheet is saved under the file root as "Ficha_11", and the web view
            // points at that file, which begins as a PDF.
            Assert.Equal(FileManager.GetFilePathFromRoot("Ficha_11"), Achar<CustomWebView>(pdf).Uri);
            Assert.StartsWith("%PDF", File.ReadAllText(FileManager.GetFilePathFromRoot("Ficha_11")));

            Executar(() => vm.TapCommandWarehouseSketchup.Execute(null));
            Assert.Contains("[Abrir] https://3dwarehouse.sketchup.example/model/aurora", Saida);
        }

        [Fact]
        public void DetalheEscondeOsLinksSemEndereco()
        {
            Entrar();
            var item = Item(12);
            // Built but not pushed; item 12 has no sheet, manual, model link or highlights, so
            // those sections start hidden.
            var pagina = Executar(() => new ItemDetalhePage(item));

            Assert.False(pagina.FindByName<StackLayout>("FichaTecnica").IsVisible);
            Assert.False(pagina.FindByName<StackLayout>("Manual").IsVisible);
            Assert.False(pagina.FindByName<StackLayout>("WarehouseSketchup").IsVisible);
            Assert.False(pagina.FindByName<Label>("diferenciais").IsVisible);
        }

        [Fact]
        public void ZoomAmpliaComPincaSemFicarMenorQueOOriginalEArrasta()
        {
            // Zoom needs no session, so a plain start is enough.
            Iniciar();
            var zoom = Executar(() => new ViewZoom("aurora_1.jpg", "Sofá Aurora"));
            var painel = Achar<Extensions.PanContainer>(zoom);
            var pinca = painel.GestureRecognizers.OfType<PinchGestureRecognizer>().Single();
            var arrasto = painel.GestureRecognizers.OfType<PanGestureRecognizer>().Single();

            Executar(() =>
            {
                pinca.SendPinchStarted(painel, Point.Zero);
                pinca.SendPinch(painel, 1.5, Point.Zero);
            });
            Assert.Equal(1.5, painel.Content.Scale);
            Executar(() => pinca.SendPinch(painel, 0.2, Point.Zero));
            // A further pinch that would shrink the image below its original size is held at scale
            // 1.
            Assert.Equal(1, painel.Content.Scale);

            Executar(() =>
            {
                arrasto.SendPanStarted(painel, 1);
                arrasto.SendPan(painel, 30, -10, 1);
            });
            // The pan moves the content by the full offset given.
            Assert.Equal((30d, -10d), (painel.Content.TranslationX, painel.Content.TranslationY));
        }

        [Fact]
        public void FavoritosMostraOsItensGuardadosComPesquisa()
        {
            Entrar();
            // Saves favourites from two categories, item 21 from category 2 and item 12 from
            // category 1, so the list is not tied to one gallery.
            AppConstants.Instance.Database.SalvarGaleriaItemAsync(Item(21)).Wait();
            AppConstants.Instance.Database.SalvarGaleriaItemAsync(Item(12)).Wait();

            var pagina = Abrir(Executar(() => new GaleriaFavoritosPage()));
            var vm = Em<GaleriaFavoritoViewModel>(pagina);
            Esperar(() => vm.Items?.Count == 2);
            Executar(() => Achar<SearchBar>(pagina).Text = "mesa");
            // "mesa" matches only item 21.
            Assert.Equal(new[] { 21 }, vm.Items.Cast<GaleriaItem>().Select(i => i.Id));
            Executar(() => Achar<SearchBar>(pagina).Text = null);
            Assert.Equal(2, vm.Items.Count);
        }

        [Fact]
        public void CatalogoBaixaOPdfEAbreHotelariaNoNavegador()
        {
            Entrar();
            var pagina = Abrir(Executar(() => new CatalogoPage()));
            // The menu buttons are read from the grid and picked by their text.
            var botoes = Executar(() => pagina.FindByName<Grid>("gridMenu").Children.Cast<Button>().ToList());

            Executar(() => botoes.Single(b => b.Text == "Colchões").SendClicked());
            Esperar(() => Atual() is PdfDocumentView && Achar<CustomWebView>(Atual()).Uri != null);
            Assert.True(Achar<CustomWebView>(Atual()).IsPdf);
            Assert.StartsWith("%PDF", File.ReadAllText(FileManager.GetFilePathFromRoot("CatalogoColchoesCyvomex2018.pdf")));
            // The page's single toolbar item shares the downloaded file, logging its title twice
            // and the file's path.
            Executar(() => Atual().ToolbarItems.Single().Command.Execute(null));
            Assert.Contains("[Compartilhar] Colchôes Cyvomex 2018 | Colchôes Cyvomex 2018 | " + FileManager.GetFilePathFromRoot("CatalogoColchoesCyvomex2018.pdf"), Saida);

            Executar(() => Atual().Navigation.PopAsync());
            Executar(() => botoes.Single(b => b.Text == "Hotelaria").SendClicked());
            // Hotelaria opens a web page inside the app, not a PDF.
            Esperar(() => Atual() is InAppBrowserCode);
            Assert.Equal("Hotelaria", Atual().Title);
        }

        [Fact]
        public void SorteiosListaEAbreODetalheComOResultado()
        {
            Entrar();
            var pagina = Abrir(Executar(() => new SorteiosPage()));
            var vm = Em<SorteioViewModel>(pagina);
            // The draws list loads two entries; tapping the first opens its detail with the title,
            // the result text and the image URL.
            Esperar(() => vm.Itens.Count == 2);

            Executar(() => pagina.FindByName<ListView>("SorteiosListView").NotifyRowTapped(0, null));
            Esperar(() => Atual() is SorteioDetalhePage);
            var detalhe = Em<SorteioDetalheViewModel>(Atual());
            Assert.Equal("Sorteio de Natal", detalhe.TituloSorteio);
            Assert.Equal("Ganhadora: Maria S., Curitiba/PR.", detalhe.DescricaoResultadoSorteio);
            Assert.Equal(Constants.GetUrl("Storage/sorteio_natal.jpg"), detalhe.UrlImagemDetalheSorteio);
        }
    }
}
