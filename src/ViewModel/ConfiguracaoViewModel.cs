/*
 * Builds the entries of the settings menu, each Config pairing a title and icon with the page type
 * to open. The notification entry is always present. At most one "Complemento de Cadastro" entry
 * follows, chosen from the loaded user's profiles, with the page for Vendedor, Lojista or
 * ArquitetoDesigner.
 */
using System.Collections.ObjectModel;
using TellaRa.Model;
using TellaRa.View;
using TellaRa.Util;
using Xamarin.Forms;
using System.Linq;

namespace TellaRa.ViewModel
{
    public class ConfiguracaoViewModel : NotificationBase
    {
        public INavigation Navigation { get; set; }
        public ObservableCollection<Config> ListViewConfig { get; set; }

        public ConfiguracaoViewModel(INavigation navigation)
        {
            Navigation = navigation;

            // The list starts with only the notification entry. Ids 3 to 5 below tell which
            // profile page was added.
            ListViewConfig = new ObservableCollection<Config>()
            {  
                new Config{
                Id = 1,
                Titulo = "Notificações",
                Icon = "ic_notifications_black_48dp.png",
                TargetType = typeof(ConfigNotificationPage)
                },
            };

            // With no loaded user or no profile list, the menu stays at the single notification
            // entry.
            if (AppConstants.Instance.UsuarioStatic == null || AppConstants.Instance.UsuarioStatic.Perfis == null)
            { return; }

            // The else-if chain checks profiles in a fixed order and adds only the first match. A
            // user with both Vendedor and Lojista profiles gets only the CadastroVendedorPage
            // entry (Id 3).
            if (AppConstants.Instance.UsuarioStatic.Perfis.Any(x => x.TipoPerfil == TipoPerfilEnum.Vendedor))
            {
                ListViewConfig.Add(new Config
                {
                    Id = 3,
                    Titulo = "Complemento de Cadastro",
                    Icon = "ic_person_black_48dp.png",
                    TargetType = typeof(CadastroVendedorPage)
                });
            }
            else
                if (AppConstants.Instance.UsuarioStatic.Perfis.Any(x => x.TipoPerfil == TipoPerfilEnum.Lojista))
            {
                ListViewConfig.Add(new Config
                {
                    Id = 4,
                    Titulo = "Complemento de Cadastro",
                    Icon = "ic_person_black_48dp.png",
                    TargetType = typeof(CadastroLojaPage)
                });
            }
            else
                        if (AppConstants.Instance.UsuarioStatic.Perfis.Any(x => x.TipoPerfil == TipoPerfilEnum.ArquitetoDesigner))
            {
                ListViewConfig.Add(new Config
                {
                    Id = 5,
                    Titulo = "Complemento de Cadastro",
                    Icon = "ic_person_black_48dp.png",
                    TargetType = typeof(CadastroDesignerPage)
                });
            }
        }
    }
}
