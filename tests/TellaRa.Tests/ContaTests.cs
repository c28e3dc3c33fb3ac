/*
 * Runs the account flow end to end: sign-up, login, password reset, the side menu and sign-out.
 * Each test starts from Iniciar or Entrar and reaches view models through the current page with
 * Em. Commands run through Executar, and Esperar waits for the page or the output to change.
 * Assertions read the shared state the app leaves behind: stored application properties, the Saida
 * log, the server's Banco and the local Database. ComServidor swaps the back end for the length of
 * a block, to simulate no connection or a server that answers differently.
 */
using System.Linq;
using ApiServer;
using Microsoft.AspNetCore.Builder;
using TellaRa.Util;
using TellaRa.View;
using TellaRa.ViewModel;
using Xamarin.Forms;
using Xunit;
using static TellaRa.Tests.Ambiente;

namespace TellaRa.Tests
{
    public class ContaTests
    {
        [Fact]
        public void CadastroNovoGuardaTemCadastroEAbreLoginDepoisEntra()
        {
            // Starts without arguments for a fresh run; Iniciar(limpar: false) is used elsewhere
            // when saved state must survive the restart.
            Iniciar();
            var login = Em<LoginPageViewModel>(Atual());
            Executar(() => login.OnSignUpCommand.Execute(null));
            Esperar(() => Atual() is SignUpPage);
            var vm = Em<SignUpPageViewModel>(Atual());
            // A fresh address, so the sign-up cannot hit the duplicate check against accounts
            // earlier tests left in Banco.
            var email = EmailNovo();
            vm.Nome = "Bruno Lima";
            vm.Email = email;
            vm.Password = vm.ConfirmPassword = "segredo1";
            vm.PerfilId = "Arquiteto/Designer";

            Executar(() => vm.SignUpCommand.Execute(null));
            // A successful sign-up returns to LoginPage instead of signing in, so the credentials
            // are entered again below.
            Esperar(() => Atual() is LoginPage);

            Assert.Contains("Cadastro efetuado com sucesso", Saida);
            // temCadastro is the flag that makes the menu offer "Entrar" instead of "Cadastrar-se"
            // (see MenuSemSessaoOfereceCadastroOuEntrada).
            Assert.True(Armazenamento.Instance.LoadApplicationProperty<bool>("temCadastro"));
            Assert.Equal(Model.TipoPerfilEnum.ArquitetoDesigner, (Model.TipoPerfilEnum)Banco.Membros.Single(m => m.Email == email).Perfis[0].TipoPerfil);

            var entrar = Em<LoginPageViewModel>(Atual());
            entrar.Email = email;
            entrar.Senha = "segredo1";
            Executar(() => entrar.EntrarCommand.Execute(null));
            // Signing in replaces Application.Current.MainPage with the master-detail menu rather
            // than pushing a page.
            Esperar(() => Application.Current.MainPage is MasterDetailPageMain);
            Assert.Equal(email, Armazenamento.Instance.LoadApplicationProperty<string>("email"));
            Assert.True(Constants.IsLogin);
        }

        [Fact]
        public void CadastroValidaOsCamposERecusaEmailJaUsado()
        {
            Iniciar();
            // The view model is built directly on the current navigation, with no name and
            // mismatched passwords, so every local check fires in one run.
            var vm = new SignUpPageViewModel(Atual().Navigation) { Email = "invalido", Password = "a", ConfirmPassword = "b" };

            Executar(() => vm.SignUpCommand.Execute(null));

            Assert.Equal("Informe o nome.", vm.NomeErro);
            Assert.Equal("E-mail inválido.", vm.EmailErro);
            Assert.Equal("As senhas não conferem.", vm.ConfirmPasswordErro);
            // The one-character password raises no error of its own; only the confirmation field
            // reports the mismatch.
            Assert.Equal(string.Empty, vm.PasswordErro);

            // Entrar returns the e-mail of an existing account, used here to reach the server's
            // duplicate check.
            var email = Entrar();
            vm = new SignUpPageViewModel(Atual().Navigation) { Nome = "Outra", Email = email, Password = "x1", ConfirmPassword = "x1" };
            Executar(() => vm.SignUpCommand.Execute(null));
            // The duplicate is reported by the server as an alert in Saida, while the field errors
            // from the previous run are cleared.
            Esperar(() => Saida.Contains("E-mail já cadastrado."));
            Assert.Equal(string.Empty, vm.NomeErro);

            vm.Email = EmailNovo();
            // A fresh e-mail passes validation, so the failure comes only from the missing
            // connection and shows the generic sign-up error.
            ComServidor(SemConexao, () =>
            {
                Executar(() => vm.SignUpCommand.Execute(null));
                Esperar(() => Saida.Contains("[Alerta] Erro: Encontramos um problema ao efetuar o cadastro"));
            });
            // The loading flag must drop back to false after a failed request.
            Assert.False(Carregando);
        }

        [Fact]
        public void LoginMostraAsMensagensDeValidacaoEAsDoServidor()
        {
            var email = Entrar();
            Iniciar();
            var vm = Em<LoginPageViewModel>(Atual());

            // Both fields are empty, so the checks fail before any request is sent.
            Executar(() => vm.EntrarCommand.Execute(null));
            Assert.Equal("Informe o e-mail.", vm.EmailErro);
            Assert.Equal("Informe a senha.", vm.SenhaErro);

            vm.Email = email;
            vm.Senha = "errada";
            Executar(() => vm.EntrarCommand.Execute(null));
            Esperar(() => Saida.Contains("[Alerta] Erro: E-mail ou senha inválidos."));
            // After a server-side rejection the local field errors are empty, the page stays
            // LoginPage and no token is stored.
            Assert.Equal(string.Empty, vm.EmailErro);
            Assert.IsType<LoginPage>(Atual());
            Assert.Null(Armazenamento.Instance.LoadApplicationProperty<string>("token"));

            // A back end that signs in without a token: no session, and the loading ends.
            vm.Senha = "segredo1";
            ComServidor(OutroServidor(api => api.MapPost("login", () => new { Success = true, Data = new { } })), () =>
            {
                Executar(() => vm.EntrarCommand.Execute(null));
                Esperar(() => Saida.Contains("[Alerta] Erro: Falha ao carregar os dados do usuário!"));
            });
            Assert.False(Carregando);
            Assert.IsType<LoginPage>(Atual());
            Assert.Null(Armazenamento.Instance.LoadApplicationProperty<string>("token"));
        }

        [Fact]
        public void EsqueceuSenhaPedeARedefinicaoDeUmEmailConhecido()
        {
            var email = Entrar();
            Iniciar();
            // Opening the reset page from the login command also covers that navigation.
            Executar(() => Em<LoginPageViewModel>(Atual()).EsqueceuSenhaCommand.Execute(null));
            Esperar(() => Atual() is EsqueceuSenhaPage);
            var vm = Em<EsqueceuSenhaViewModel>(Atual());

            vm.Email = "sem-arroba";
            Executar(() => vm.EnviarCommand.Execute(null));
            // An address without "@" is rejected locally.
            Assert.Equal("E-mail inválido.", vm.EmailErro);

            // A well-formed address the server does not know gets the generic processing error.
            vm.Email = "ninguem@teste.example";
            Executar(() => vm.EnviarCommand.Execute(null));
            Esperar(() => Saida.Contains("[Alerta] Erro: Erro ao processar a requisição."));

            vm.Email = email;
            // The same error text is already in Saida from the step above, so only output after
            // this point is searched; otherwise the wait would succeed at once.
            var inicio = Saida.Length;
            ComServidor(SemConexao, () =>
            {
                Executar(() => vm.EnviarCommand.Execute(null));
                Esperar(() => Saida.Substring(inicio).Contains("[Alerta] Erro: Erro ao processar a requisição."));
            });
            Assert.False(Carregando);
            Assert.IsType<EsqueceuSenhaPage>(Atual());

            // With the connection back, the known e-mail succeeds: the app returns to LoginPage
            // and the server records the address in Banco.Redefinicoes.
            Executar(() => vm.EnviarCommand.Execute(null));
            Esperar(() => Atual() is LoginPage);
            Assert.Contains("E-mail enviado com sucesso", Saida);
            Assert.Contains(email, Banco.Redefinicoes);
        }

        [Fact]
        public void MenuLateralAbreCadaPaginaComoDetalhe()
        {
            Entrar();
            var menu = (MasterDetailPageMain)Application.Current.MainPage;
            var lista = Achar<ListView>(menu.Master);
            var itens = Em<MasterDetailPageMainMasterViewModel>(lista).MenuItems;

            // With a session, the fifth entry is "Sair"; the next test shows the same slot
            // changing when there is no session.
            Assert.Equal(new[] { "Home", "Favoritos", "Catálogo", "Sorteios", "Sair", "Configurações" }, itens.Select(i => i.Title));
            foreach (var item in itens)
            {
                // The menu is opened before each pick so the test can check that choosing an item
                // closes it.
                Executar(() => menu.IsPresented = true);
                Executar(() => lista.SelectedItem = item);
                // Each item's TargetType is the detail page shown, and its title carries the
                // item's title.
                Assert.IsType(item.TargetType, Atual());
                Assert.Equal(item.Title, Atual().Title);
                Assert.False(menu.IsPresented);
            }
        }

        [Fact]
        public void MenuSemSessaoOfereceCadastroOuEntrada()
        {
            Iniciar();
            // The view model reads the stored state when it is built, so a new instance is created
            // after the flag changes.
            Assert.Equal("Cadastrar-se", Executar(() => new MasterDetailPageMainMasterViewModel()).MenuItems[4].Title);

            // Wait makes sure the flag is saved before the next view model reads it.
            Executar(() => Armazenamento.Instance.SaveApplicationProperty("temCadastro", true).Wait());
            Assert.Equal("Entrar", Executar(() => new MasterDetailPageMainMasterViewModel()).MenuItems[4].Title);
        }

        [Fact]
        public void SairApagaASessaoEOBancoLocalEMostraLogin()
        {
            var email = Entrar();
            var menu = (MasterDetailPageMain)Application.Current.MainPage;
            var lista = Achar<ListView>(menu.Master);
            Executar(() => lista.SelectedItem = Em<MasterDetailPageMainMasterViewModel>(lista).MenuItems.Single(i => i.Title == "Sair"));
            var sair = Em<SairViewModel>(Atual());

            Executar(() => sair.CommandSair.Execute(null));
            Esperar(() => Atual() is LoginPage);

            // Sign-out leaves the token as an empty string rather than removing it.
            Assert.Equal(string.Empty, Armazenamento.Instance.LoadApplicationProperty<string>("token"));
            Assert.Null(AppConstants.Instance.Database.BuscarUsuarioPorEmail(email).Result);
            // Restarting without clearing shows LoginPage, so the empty token counts as no
            // session.
            Iniciar(limpar: false);
            Assert.IsType<LoginPage>(Atual());
        }
    }
}
