/*
 * Signs in, restarts the app without clearing, and checks that the user's device row ends up
 * holding the plugin's token and that four topics are subscribed. It then delivers three payloads:
 * a title-only one opens no modal page, one with titulo and message opens a NotificacaoPage
 * showing those texts, and one with a url shows a WebView at that address.
 */
using System.Collections.Generic;
using System.Linq;
using ApiServer;
using Plugin.FirebasePushNotification;
using TellaRa.View;
using Xamarin.Forms;
using Xunit;
using static TellaRa.Tests.Ambiente;

namespace TellaRa.Tests
{
    public class PushTests
    {
        /// <summary>
        /// Runs the plugin's Entregar through Executar, as the test does for every read of pages
        /// and navigation.
        /// </summary>
        static void Entregar(Dictionary<string, object> dados) =>
            Executar(() => CrossFirebasePushNotification.Current.Entregar(dados));

        [Fact]
        public void RegistroEnviaODispositivoComOTokenENotificacaoAbertaMostraAMensagem()
        {
            Entrar();
            var id = AppConstants.Instance.UsuarioStatic.Id;
            // Right after sign-in, the user's device row has an empty token.
            Assert.Contains(Banco.Dispositivos, d => (int)d["UsuarioId"] == id && (string)d["Token"] == "");

            Iniciar(limpar: false);
            var token = CrossFirebasePushNotification.Current.Token;
            // The token row is waited for rather than asserted at once.
            Esperar(() => Banco.Dispositivos.Any(d => (string)d["Token"] == token));
            Assert.Equal(id, (int)Banco.Dispositivos.Single(d => (string)d["Token"] == token)["UsuarioId"]);
            // OrderBy makes the check independent of subscription order.
            Assert.Equal(new[] { "Dicas", "Geral", "Lancamentos", "Promocoes" }, CrossFirebasePushNotification.Current.Topicos.OrderBy(t => t));

            Entregar(new Dictionary<string, object> { ["titulo"] = "Sem corpo" });
            // A payload without body opens no modal page.
            Assert.Empty(Executar(() => Application.Current.MainPage.Navigation.ModalStack));

            Entregar(new Dictionary<string, object> { ["body"] = "x", ["titulo"] = "Promoção", ["message"] = "Sofás com 20% de desconto" });
            Esperar(() => Atual() is NotificacaoPage);
            var pagina = (NotificacaoPage)Atual();
            Assert.Equal(("Promoção", "Sofás com 20% de desconto"), Executar(() => (pagina.Titulo, pagina.Message)));

            Entregar(new Dictionary<string, object> { ["body"] = "x", ["url"] = "http://www.furniture-store.example/pt/lancamentos" });
            Esperar(() => Atual() != pagina);
            var web = Assert.IsType<WebView>(Executar(() => ((ContentPage)Atual()).Content));
            Assert.Equal("http://www.furniture-store.example/pt/lancamentos", ((UrlWebViewSource)web.Source).Url);
            // Exactly one modal page is open after both notifications.
            Assert.Single(Executar(() => Application.Current.MainPage.Navigation.ModalStack));
        }
    }
}
