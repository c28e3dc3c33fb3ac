/*
 * Checks what the app shows at start-up for each saved-session state. With no token it shows
 * LoginPage. A saved session loads the member and shows the menu. A member the server lacks still
 * gets the menu, with no user. With no connection it shows ConexaoPage. Most tests call Entrar to
 * leave a session behind, then restart with Iniciar(limpar: false) so that session survives.
 */
using System.Linq;
using TellaRa.View;
using Xamarin.Forms;
using Xunit;
using static TellaRa.Tests.Ambiente;

namespace TellaRa.Tests
{
    public class InicioTests
    {
        [Fact]
        public void SemTokenSalvoMostraLogin()
        {
            Iniciar();

            Assert.IsType<LoginPage>(Atual());
            // Each page shown is logged to Saida with a "[Página]" prefix.
            Assert.Contains("[Página] LoginPage", Saida);
        }

        [Fact]
        public void ComSessaoSalvaCarregaOMembroEMostraOMenuENaSegundaVezUsaOBancoLocal()
        {
            var email = Entrar();

            Iniciar(limpar: false);

            Assert.IsType<MasterDetailPageMain>(Application.Current.MainPage);
            Assert.Equal(email, AppConstants.Instance.UsuarioStatic.Email);
            // The server's copy replaces the local row in the background.
            Esperar(() => AppConstants.Instance.Database.BuscarUsuarioPorEmail(email).Result != null);
            // After the background refresh, the user holds the server's single Vendedor profile.
            Assert.Equal(Model.TipoPerfilEnum.Vendedor, AppConstants.Instance.UsuarioStatic.Perfis.Single().TipoPerfil);
        }

        [Fact]
        public void ComSessaoDeMembroQueOServidorNaoTemMostraOMenuSemMembro()
        {
            IniciarSemMembro();

            Assert.IsType<MasterDetailPageMain>(Application.Current.MainPage);
            Assert.Null(AppConstants.Instance.UsuarioStatic);
        }

        [Fact]
        public void ComSessaoSalvaESemConexaoMostraConexaoPage()
        {
            Entrar();
            ComServidor(SemConexao, () =>
            {
                Iniciar(limpar: false);
                Assert.IsType<ConexaoPage>(Atual());
            });
        }
    }
}
