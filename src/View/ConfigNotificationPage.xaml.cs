/*
 * Lets the user turn notification topics on and off from a list of switches bound to
 * ConfigNotificationViewModel items. Each toggle stores the choice as an application property and
 * subscribes or unsubscribes the device from the matching Firebase topic. When a user is logged
 * in, it also records or removes that topic for the user on the server. The view model is created
 * in the constructor and disposed when the page disappears.
 */
using TellaRa.Model;
using TellaRa.Util;
using TellaRa.ViewModel;
using Plugin.FirebasePushNotification;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigNotificationPage : ContentPage
    {
        private int Inicializacao;
        public ConfigNotificationPage()
        {
            InitializeComponent();
            BindingContext = new ConfigNotificationViewModel();
            // Hides the loading dialog that ConfiguracaoPage shows before it creates and pushes a
            // settings page.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            Inicializacao = 0;
        }

        /// <summary>
        /// Handles a switch row whose binding context is a SelectableItemWrapper of
        /// NotificacaoConfig; the description, after RemoveAcentos, serves both as the stored
        /// property key and as the Firebase topic name.
        /// </summary>
        private async void Switch_OnToggled(object sender, ToggledEventArgs e)
        {
            var switchs = sender as Switch;
            var item = switchs.BindingContext as SelectableItemWrapper<NotificacaoConfig>;

            string texto = Armazenamento.Instance.RemoveAcentos(item.Item.Descricao);

            // The choice is stored even when it matches item.Item.Ativa, so the saved property
            // follows the switch on every event.
            await Armazenamento.Instance.SaveApplicationProperty(texto, e.Value);

            //Subscreve no servidor-----------------

            if (e.Value != item.Item.Ativa)
            {
                // Subscription and server calls run only when the switch differs from Ativa; Ativa
                // is updated before any await, so a repeat event with the same value does nothing
                // more.
                item.Item.Ativa = e.Value;
                if (e.Value)
                {
                    //Adiciona o tópico
                    CrossFirebasePushNotification.Current.Subscribe(texto); 

                    // Server records are kept only for a logged-in user; topic names other than
                    // the three below get the Firebase subscription and stored property but no
                    // server call.
                    if (AppConstants.Instance.UsuarioStatic != null)
                    {
                        //Adiciona o tópico ao usuário
                        switch (texto)
                        {
                            // The body carries the user id as both UsuarioId and Id, with TopicoId
                            // 2 for Promocoes, 3 for Lancamentos and 4 for Dicas.
                            case "Promocoes":
                                var postDados2 = new
                                {
                                    UsuarioId = AppConstants.Instance.UsuarioStatic.Id,
                                    TopicoId = 2,
                                    Id = AppConstants.Instance.UsuarioStatic.Id
                                };
                                await App.RestService.PostAsync("TopicoUsuario", postDados2, true);
                                break;
                            case "Lancamentos":
                                var postDados3 = new
                                {
                                    UsuarioId = AppConstants.Instance.UsuarioStatic.Id,
                                    TopicoId = 3,
                                    Id = AppConstants.Instance.UsuarioStatic.Id
                                };
                                await App.RestService.PostAsync("TopicoUsuario", postDados3, true);
                                break;
                            case "Dicas":
                                var postDados4 = new
                                {
                                    UsuarioId = AppConstants.Instance.UsuarioStatic.Id,
                                    TopicoId = 4,
                                    Id = AppConstants.Instance.UsuarioStatic.Id
                                };
                                await App.RestService.PostAsync("TopicoUsuario", postDados4, true);
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    //Remove o tópico
                    CrossFirebasePushNotification.Current.Unsubscribe(texto);

                    if (AppConstants.Instance.UsuarioStatic != null)
                    {
                        // Removal uses the same topic ids in the path: turning Dicas off for user
                        // 7 sends DELETE TopicoUsuario/7/4.
                        switch (texto)
                        {
                            case "Promocoes":
                                await App.RestService.DeleteAsync($"TopicoUsuario/{ AppConstants.Instance.UsuarioStatic.Id }/2", true);
                                break;
                            case "Lancamentos":
                                await App.RestService.DeleteAsync($"TopicoUsuario/{ AppConstants.Instance.UsuarioStatic.Id }/3", true);
                                break;
                            case "Dicas":
                                await App.RestService.DeleteAsync($"TopicoUsuario/{ AppConstants.Instance.UsuarioStatic.Id }/4", true);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaving the page disposes the view model, which leaves topic Geral when every topic is
        /// off.
        /// </summary>
        protected override void OnDisappearing()
        {
            ((ConfigNotificationViewModel)BindingContext).Dispose();
            base.OnDisappearing();
        }

        /// <summary>
        /// Clearing the selection after each tap keeps no row highlighted; the switches themselves
        /// drive the changes.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
