/*
 * Builds the side-menu entries once, at construction: four fixed entries, one account entry, then
 * settings. The account entry depends on login state. When Constants.IsLogin is true it leads to
 * SairPage. Otherwise, when the stored "temCadastro" flag is true it leads to LoginPage, and if
 * not, to SignUpPage. The choice is made only in the constructor, so this list reflects the login
 * state at the time this instance was built.
 */
using TellaRa.Model;
using TellaRa.Util;
using TellaRa.View;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace TellaRa.ViewModel
{
    public class MasterDetailPageMainMasterViewModel :NotificationBase
    {
        public ObservableCollection<MasterDetailPageMainMenuItem> MenuItems { get; set; }

        public MasterDetailPageMainMasterViewModel()
        {
            MenuItems = new ObservableCollection<MasterDetailPageMainMenuItem>();
            MenuItems.Add(new MasterDetailPageMainMenuItem { Id = 1, Title = "Home", Icon = "ic_home_white_48dp.png", TargetType = typeof(MasterDetailPageMainDetail) });
            MenuItems.Add(new MasterDetailPageMainMenuItem { Id = 1, Title = "Favoritos", Icon = "ic_favorite.png", TargetType = typeof(GaleriaFavoritosPage) });
            MenuItems.Add(new MasterDetailPageMainMenuItem { Id = 2, Title = "Catálogo", Icon = "ic_book_white_48dp.png", TargetType = typeof(CatalogoPage) });
            MenuItems.Add(new MasterDetailPageMainMenuItem { Id = 3, Title = "Sorteios", Icon = "ic_card_giftcard_white_48dp.png", TargetType = typeof(SorteiosPage) });
            if (Constants.IsLogin)
            {
                MenuItems.Add(new MasterDetailPageMainMenuItem { Id = 7, Title = "Sair", Icon = "ic_event_white_48dp.png", TargetType = typeof(SairPage) });
            }
            else if (Armazenamento.Instance.LoadApplicationProperty<bool>("temCadastro"))
            {
                MenuItems.Add(new MasterDetailPageMainMenuItem { Id = 7, Title = "Entrar", Icon = "ic_person_gray.png", TargetType = typeof(LoginPage) });
            }
            else
            {
                MenuItems.Add(new MasterDetailPageMainMenuItem { Id = 7, Title = "Cadastrar-se", Icon = "ic_person_gray.png", TargetType = typeof(SignUpPage) });
            }

            MenuItems.Add(new MasterDetailPageMainMenuItem { Id = 6, Title = "Configurações", Icon = "ic_settings_white_48dp.png", TargetType = typeof(ConfiguracaoPage) });
          
        }
    }
}
