/*
 * Builds the three notification settings a settings page shows (Promoções, Lançamentos, Dicas),
 * each wrapped as a selectable item whose selection and Ativa flag are read from stored
 * application properties. A key that was never stored counts as switched on. Dispose acts on the
 * selections as they stand when the page is done. If none is selected, it removes the device from
 * the general push topic and, when a user is loaded, sends a delete for that user's topic route.
 */
using TellaRa.Model;
using TellaRa.Util;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace TellaRa.ViewModel
{
    public class ConfigNotificationViewModel : NotificationBase, IDisposable
    {
        /// <summary>
        /// Backing field for Itens; the setter replaces the whole collection and raises a change
        /// notice, so the view rebinds.
        /// </summary>
        private ObservableCollection<SelectableItemWrapper<NotificacaoConfig>> _config;
        private ObservableCollection<NotificacaoConfig> _selectedConfig;

        public ObservableCollection<SelectableItemWrapper<NotificacaoConfig>> Itens
        {
            get
            {
                return _config;
            }
            set
            {
                _config = value;
                Notificar(nameof(Itens));
            }
        }

        public ObservableCollection<NotificacaoConfig> SelectedConfig
        {
            get
            {
                return _selectedConfig;
            }
            private set
            {
                _selectedConfig = value;
                Notificar(nameof(SelectedConfig));
            }
        }

        public ConfigNotificationViewModel()
        {
            // Each entry reads its key twice, once for IsSelected and once for Ativa, so both
            // start equal. For example, "Promocoes" never saved gives true for both, and saved as
            // false gives false for both. After that they are separate values, and only IsSelected
            // is read in Dispose.
            Itens = new ObservableCollection<SelectableItemWrapper<NotificacaoConfig>>()
            {
                new SelectableItemWrapper<NotificacaoConfig>
                {
                    IsSelected= !Armazenamento.Instance.Existe("Promocoes") || Armazenamento.Instance.LoadApplicationProperty<bool>("Promocoes"),
                    Item = new NotificacaoConfig
                        {
                            Id=1,
                            Descricao="Promoções",
                            Ativa = !Armazenamento.Instance.Existe("Promocoes") || Armazenamento.Instance.LoadApplicationProperty<bool>("Promocoes")
                        }
                },
                new SelectableItemWrapper<NotificacaoConfig>{
                    IsSelected = !Armazenamento.Instance.Existe("Lancamentos") || Armazenamento.Instance.LoadApplicationProperty<bool>("Lancamentos") ? true : false,

                Item=new NotificacaoConfig
                    {
                        Id=2,
                        Descricao="Lançamentos",
                        Ativa = !Armazenamento.Instance.Existe("Lancamentos") || Armazenamento.Instance.LoadApplicationProperty<bool>("Lancamentos")
                    }
                },
                new SelectableItemWrapper<NotificacaoConfig>
                {
                    IsSelected = !Armazenamento.Instance.Existe("Dicas") || Armazenamento.Instance.LoadApplicationProperty<bool>("Dicas"),
                    Item=new NotificacaoConfig
                        {
                            Id=3,                           
                            Descricao="Dicas",
                            Ativa = !Armazenamento.Instance.Existe("Dicas") || Armazenamento.Instance.LoadApplicationProperty<bool>("Dicas")
                        }
                }
            };
        }

        public void Dispose()
        {
            // The query is deferred and only evaluated by Count() below, so it sees the selections
            // the user changed on the page, not the ones loaded in the constructor.
            var itensSelecionados = from x in Itens where x.IsSelected select x;
            // Only the case where all three items are deselected does anything. With one or more
            // still selected, no subscribe or unsubscribe happens here.
            if (itensSelecionados.Count() == 0)
            {
                // The request below is not awaited, so Dispose returns before the server answers,
                // and its outcome is not checked.
                CrossFirebasePushNotification.Current.Unsubscribe(TopicoEnum.Geral.ToString());
                // The route joins the user id with a trailing 1; without a loaded member only the
                // device topic changes, as on the settings page.
                if (AppConstants.Instance.UsuarioStatic != null)
                    App.RestService.DeleteAsync("TopicoUsuario/" + AppConstants.Instance.UsuarioStatic.Id + "/1");
            }

            GC.SuppressFinalize(this);
        }
    }
}
