/*
 * Shows the main detail page: it binds a MainViewModel, sets the banner carousel's height by
 * device idiom and rotates banners on a timer. While the app is opening and the stored user's
 * registration is incomplete, the constructor starts a delayed prompt off the UI thread. That
 * prompt comes back to the main thread to ask the user and open the registration page for the
 * first profile type that matches. Banner rotation runs in the CurrentItemChanged handler, which
 * sets Position itself and so triggers itself again.
 */
using Acr.UserDialogs;
using TellaRa.Model;
using TellaRa.Util;
using TellaRa.ViewModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPageMainDetail : ContentPage
    {
        private MainViewModel _vm;
        /// <summary>
        /// Index in ListBanner of the banner the rotation is on.
        /// </summary>
        private int item = 0;
        /// <summary>
        /// Counts carousel changes; each handler run keeps its own number and advances only if that
        /// number is still the latest after its wait.
        /// </summary>
        private int _mudancas = 0;

        public MasterDetailPageMainDetail()
        {
            InitializeComponent();
            // The view model gets this page's Navigation; the same instance is kept in _vm for the
            // carousel handler.
            BindingContext = _vm = new MainViewModel(Navigation);

            // CONFIGURAÇÃO DO CORUSEL
            switch (Device.Idiom)
            {
                // Other idioms keep the carousel's default height.
                case TargetIdiom.Phone:
                    Carousel.HeightRequest = 250;
                    break;
                case TargetIdiom.Tablet:
                    Carousel.HeightRequest = 500;
                    break;
            }
            
            // CONSULTA USUÁRIO - SE CADASTRO NÃO ESTÁ COMPLETO VAI PARA TELA DE CONFIGURAÇÃO
            if (AppConstants.Instance.UsuarioStatic != null && !AppConstants.Instance.UsuarioStatic.CadastroCompleto && Constants.EstaAbrindoOApp) 
            {
                // Not awaited: the constructor returns at once and the prompt appears later.
                Task.Run(() => {AtualizarCadastro();});
            }
        }

        private async void AtualizarCadastro()
        {
            // Cleared first, so pages built after this point do not schedule a second prompt.
            Constants.EstaAbrindoOApp = false;
            await Task.Delay(5000);
            await Task.Run(() => {
                // The alert and the page push must run on the main thread, so the work is sent
                // there from the background task.
                Device.BeginInvokeOnMainThread(async () => {
                    if (await DisplayAlert("Completar cadastro?",
                       $"Olá {AppConstants.Instance.UsuarioStatic?.Nome}, gostariamos de lhe conhecer melhor!\nDeseja Completar seu cadastro agora?",
                       "Sim", "Mais Tarde"))
                    {
                        // Checked after the alert is answered; if the user or the profile list is
                        // null by then, nothing opens.
                        if (AppConstants.Instance.UsuarioStatic == null) return;
                        if (AppConstants.Instance.UsuarioStatic.Perfis == null) return;

                        // Profiles are tested in this order, so a user who is both Vendedor and
                        // Lojista goes to CadastroVendedorPage. If no profile matches, no page
                        // opens.
                        if (AppConstants.Instance.UsuarioStatic.Perfis.Any(x => x.TipoPerfil == TipoPerfilEnum.Vendedor))
                        {
                            // The loading indicator is shown before the push and is not hidden in
                            // this method.
                            UserDialogs.Instance.ShowLoading();
                            await Navigation.PushAsync(new CadastroVendedorPage());
                        }
                        else if (AppConstants.Instance.UsuarioStatic.Perfis.Any(x => x.TipoPerfil == TipoPerfilEnum.Lojista))
                        {
                            UserDialogs.Instance.ShowLoading();
                            await Navigation.PushAsync(new CadastroLojaPage());
                        }
                        else if (AppConstants.Instance.UsuarioStatic.Perfis.Any(x => x.TipoPerfil == TipoPerfilEnum.ArquitetoDesigner))
                        {
                            UserDialogs.Instance.ShowLoading();
                            await Navigation.PushAsync(new CadastroDesignerPage());
                        }
                    }
                });
            });
        }

        private async void Carousel_OnItemSelected(object sender, CurrentItemChangedEventArgs e)
        {
            // With no banner list, or an item that is not a Banner, the handler does nothing and
            // no next change is scheduled.
            if (_vm.ListBanner != null && e.CurrentItem is Banner banner)
            {
                // Waits the shown banner's Intervalo in seconds before advancing; e.g. Intervalo
                // 4 delays 4000 ms. Setting Position below raises CurrentItemChanged again, so each
                // change schedules the next and the rotation keeps going by itself. Only the
                // latest change advances: one made during the wait, by hand or by the rotation,
                // ends this one.
                var mudanca = ++_mudancas;
                item = _vm.ListBanner.IndexOf(banner);
                await Task.Delay(_vm.ListBanner[item].Intervalo * 1000);
                if (mudanca != _mudancas)
                    return;

                // After the last banner the carousel wraps to 0; with 3 banners, item runs 0, 1,
                // 2, 0.
                if (_vm.ListBanner.Count == item + 1)
                {
                    Carousel.Position = 0;
                    item = 0;
                }
                else
                {
                    item++;
                    Carousel.Position = item;
                }
            }
        }
    }
}
