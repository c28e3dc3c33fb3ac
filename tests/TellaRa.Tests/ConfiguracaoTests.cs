using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ApiServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Plugin.FirebasePushNotification;
using TellaRa.Behaviors;
using TellaRa.Model;
using TellaRa.Util;
using TellaRa.View;
using TellaRa.ViewModel;
using Xamarin.Forms;
using Xfx;
using Xunit;
using static TellaRa.Tests.Ambiente;

namespace TellaRa.Tests
{
    public class ConfiguracaoTests
    {
        /// <summary>
        /// Opens Configurações from the side menu, then its entry at the index given.
        /// </summary>
        static Page AbrirConfiguracao(int entrada)
        {
            // The cast holds only once Entrar has reached the side-menu page; before that it
            // throws.
            var menu = (MasterDetailPageMain)Application.Current.MainPage;
            var lista = Achar<ListView>(menu.Master);
            // Setting SelectedItem stands in for a tap and must run on the main thread; this
            // relies on Configurações being the menu's last item.
            Executar(() => lista.SelectedItem = Em<MasterDetailPageMainMasterViewModel>(lista).MenuItems.Last());
            var configuracao = Atual();
            // NotifyRowTapped raises the row's tap as a user would; in these tests entry 0 opens
            // the notifications page and 1 the profile's registration page.
            Executar(() => Achar<ListView>(configuracao).NotifyRowTapped(entrada, null));
            // The page is pushed asynchronously, so wait for the top page to change, then for the
            // last [Carregando] to be followed by a [Carregado], so callers get a page whose data
            // has loaded.
            Esperar(() => Atual() != configuracao);
            Esperar(() => !Carregando);
            return Atual();
        }

        /// <summary>
        /// Searches the realized cells for the Switch whose NotificacaoConfig has the given
        /// Descricao; each cell must hold exactly one Switch and each description occur once, or
        /// Single throws.
        /// </summary>
        static Switch Chave(Page pagina, string descricao) => Executar(() =>
            ((ITemplatedItemsView<Cell>)Achar<ListView>(pagina)).TemplatedItems.Cast<ViewCell>()
                .Select(c => c.View.Descendants().OfType<Switch>().Single())
                .Single(s => ((SelectableItemWrapper<NotificacaoConfig>)s.BindingContext).Item.Descricao == descricao));

        [Fact]
        public void NotificacoesLigaEDesligaTopicosNoServidorENoPush()
        {
            Entrar();
            var id = AppConstants.Instance.UsuarioStatic.Id;
            var pagina = AbrirConfiguracao(0);
            Assert.IsType<ConfigNotificationPage>(pagina);
            Assert.Contains("Promocoes", CrossFirebasePushNotification.Current.Topicos);

            Executar(() => Chave(pagina, "Promoções").IsToggled = false);
            // Existe is checked as well, since reading false alone would not show that the
            // property was written.
            Esperar(() => !Armazenamento.Instance.LoadApplicationProperty<bool>("Promocoes") && Armazenamento.Instance.Existe("Promocoes"));
            Assert.DoesNotContain("Promocoes", CrossFirebasePushNotification.Current.Topicos);

            // Turning Lançamentos off and straight back on must end with Topico(id, 3) in
            // Banco.Topicos, and turning it off removes it; Contains matches a new instance, so
            // Topico must compare by value.
            Executar(() => Chave(pagina, "Lançamentos").IsToggled = false);
            Executar(() => Chave(pagina, "Lançamentos").IsToggled = true);
            Esperar(() => Banco.Topicos.Contains(new Topico(id, 3)));
            Executar(() => Chave(pagina, "Lançamentos").IsToggled = false);
            Esperar(() => !Banco.Topicos.Contains(new Topico(id, 3)));

            // Leaving and reopening shows the switch states persist: both turned off stay off,
            // Dicas is still on and Geral is still subscribed.
            Executar(() => Atual().Navigation.PopAsync());
            pagina = AbrirConfiguracao(0);
            Assert.False(Executar(() => Chave(pagina, "Promoções").IsToggled));
            Assert.False(Executar(() => Chave(pagina, "Lançamentos").IsToggled));
            Assert.True(Executar(() => Chave(pagina, "Dicas").IsToggled));
            Assert.Contains("Geral", CrossFirebasePushNotification.Current.Topicos);

            // Dicas off leaves no switch on; Geral is expected to go once the page is left, so the
            // wait comes after the pop.
            Executar(() => Chave(pagina, "Dicas").IsToggled = false);
            Executar(() => Atual().Navigation.PopAsync());
            Esperar(() => !CrossFirebasePushNotification.Current.Topicos.Contains("Geral"));
        }

        [Fact]
        public void NotificacoesSemMembroCarregadoDeixamOTopicoGeralSoNoAparelho()
        {
            IniciarSemMembro();
            var pagina = AbrirConfiguracao(0);

            foreach (var descricao in new[] { "Promoções", "Lançamentos", "Dicas" })
                Executar(() => Chave(pagina, descricao).IsToggled = false);
            // Executar hands back the pop's Task and Wait blocks the test thread, not the main
            // thread, where blocking could stop the pop's continuations from running.
            Executar(() => Atual().Navigation.PopAsync()).Wait();

            // No wait here: Geral must already be gone when the pop's Task completes.
            Assert.DoesNotContain("Geral", CrossFirebasePushNotification.Current.Topicos);
        }

        /// <summary>
        /// Traced: the letter in 123a456789012 is dropped and twelve digits cut at 14 characters
        /// give 123.456.789-01; 8001 gets no hyphen while 800101 becomes 80010-1; the phone
        /// (41)3333-4444 is cut to 12 characters, losing its last digit.
        /// </summary>
        [Theory]
        [InlineData(TipoDocumento.Cpf, 14, "123a456789012", "123.456.789-01")]
        [InlineData(TipoDocumento.Cnpj, 18, "12345678000199", "12.345.678/0001-99")]
        [InlineData(TipoDocumento.Cep, 9, "8001", "8001")]
        [InlineData(TipoDocumento.Cep, 9, "800101", "80010-1")]
        [InlineData(TipoDocumento.Telefone, 12, "4133334444", "(41)3333-444")]
        public void MascaraFormataOsDigitosPeloTipoECortaNoTamanho(TipoDocumento tipo, int tamanho, string digitado, string esperado)
        {
            Assert.Equal(esperado, new DocumentoMascara { Tipo = tipo, MaxLength = tamanho }.Formatar(digitado));
        }

        /// <summary>
        /// Sets Text on the XfxEntry with that placeholder, which must be unique on the page; the
        /// mask applies as for a user, so CPF digits reach the view model formatted.
        /// </summary>
        static void Digitar(Page pagina, string campo, string texto) => Executar(() =>
            pagina.Descendants().OfType<XfxEntry>().Single(e => e.Placeholder == campo).Text = texto);

        static void EscolherCidade(Page pagina, string busca)
        {
            // StartCidades is read by reflection so one helper serves every registration view
            // model that exposes it; it must put CidadesPage on top.
            Executar(() => ((System.Windows.Input.ICommand)pagina.BindingContext.GetType().GetProperty("StartCidades").GetValue(pagina.BindingContext)).Execute(null));
            var cidades = Assert.IsType<CidadesPage>(Atual());
            var lista = cidades.FindByName<ListView>("CidadeListView");
            var pesquisa = cidades.FindByName<SearchBar>("CidadeSearchBar");
            // Setting x first makes clearing a real change of Text, so the list is filtered with
            // an empty search and must show all three cities.
            Executar(() => pesquisa.Text = "x");
            Executar(() => pesquisa.Text = null);
            Assert.Equal(3, Executar(() => lista.ItemsSource.Cast<Cidade>().Count()));
            Executar(() => pesquisa.Text = busca);
            // The search must leave exactly one city; selecting it must return to the registration
            // page.
            Executar(() => lista.SelectedItem = lista.ItemsSource.Cast<Cidade>().Single());
            Esperar(() => Atual() == pagina);
        }

        /// <summary>
        /// A back end that takes the profile and never answers its completion.
        /// </summary>
        static readonly Lazy<string> SemCompletar = new Lazy<string>(() => OutroServidor(api =>
        {
            // Started once, on first use, and shared; the profile post succeeds with empty data,
            // so the save gets past its first request.
            api.MapPost("Usuario/Complemento", () => new { Success = true, Data = new { } });
            // Aborting drops the connection, so the completion call gets no HTTP response at all.
            api.MapPost("Usuario/CompletarCadastro/{id}", (HttpContext contexto) => contexto.Abort());
        }));

        /// <summary>
        /// Saves with no answer to the save, then with none to the completion: each time an alert
        /// and the loading ends, and the member is not marked complete.
        /// </summary>
        static void SalvarSemResposta(ICommand salvar)
        {
            foreach (var endereco in new[] { SemConexao, SemCompletar.Value })
            {
                // Output is cleared only when the app starts, so the alert is sought only in text
                // printed after this attempt began.
                var inicio = Saida.Length;
                ComServidor(endereco, () =>
                {
                    Executar(() => salvar.Execute(null));
                    Esperar(() => Saida.Substring(inicio).Contains("[Alerta] Erro: Encontramos um problema ao efetuar o cadastro"));
                });
                Assert.False(Carregando);
            }
            Assert.False(AppConstants.Instance.UsuarioStatic.CadastroCompleto);
            Assert.False(AppConstants.Instance.Database.BuscarUsuarioPorEmail(AppConstants.Instance.UsuarioStatic.Email).Result.CadastroCompleto);
        }

        [Fact]
        public void CadastrosAbremSemEsperarAListaDeCidades()
        {
            Entrar();
            var inicio = Saida.Length;
            // This back end answers Cidade only after 2000 ms and has no other route, so a
            // constructor that waited for the list would exceed a second.
            var lento = OutroServidor(api => api.MapGet("Cidade", async () =>
            {
                await System.Threading.Tasks.Task.Delay(2000);
                return new object[0];
            }));

            ComServidor(lento, () =>
            {
                foreach (var abrir in new Func<Page>[] { () => new CadastroVendedorPage(), () => new CadastroLojaPage(), () => new CadastroDesignerPage() })
                {
                    var relogio = System.Diagnostics.Stopwatch.StartNew();
                    Executar(abrir);
                    Assert.True(relogio.ElapsedMilliseconds < 1000, $"{relogio.ElapsedMilliseconds} ms");
                }
            });
            // Three [Carregado] marks since the start split the output into four pieces: each
            // constructed page ends its loading once the slow list arrives.
            Esperar(() => Saida.Substring(inicio).Split("[Carregado]").Length == 4);
        }

        [Fact]
        public void VendedorValidaEnviaFotoSalvaEDepoisAtualiza()
        {
            Entrar();
            var id = AppConstants.Instance.UsuarioStatic.Id;
            var pagina = (CadastroVendedorPage)AbrirConfiguracao(1);
            var vm = Em<CadastroVendedorViewModel>(pagina);
            Assert.Equal(3, vm.CidadeCollection.Count);

            // Saving the empty form sets the field errors; NomeErro stays empty since sign-up
            // already gave the name.
            Executar(() => vm.SalvarCommand.Execute(null));
            Assert.Equal("Informe o CPF.", vm.CpfErro);
            Assert.Equal("Selecione a cidade.", vm.CidadeErro);
            Assert.Equal(string.Empty, vm.NomeErro);

            Environment.SetEnvironmentVariable("MEDIA_FOTO", null);
            Executar(() => pagina.FindByName<Button>("takePhoto").SendClicked());
            Esperar(() => Saida.Contains("[Alerta] Sem camera"));
            var foto = Path.Combine(Path.GetTempPath(), "foto-perfil.png");
            // Any four bytes serve: Banco.Arquivos must hold them unchanged under Profile/ and the
            // image name the app chose.
            File.WriteAllBytes(foto, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            Environment.SetEnvironmentVariable("MEDIA_FOTO", foto);
            Executar(() => pagina.FindByName<Button>("pickPhoto").SendClicked());
            Esperar(() => vm.NomeImagem != null);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, Banco.Arquivos["Profile/" + vm.NomeImagem]);

            Digitar(pagina, "CPF", "12345678901");
            Assert.Equal("123.456.789-01", vm.Cpf);
            Digitar(pagina, "Qual CNPJ da empresa que representa?", "12345678000199");
            Digitar(pagina, "Qual a razão social da empresa que representa?", "Móveis Sul Ltda");
            Digitar(pagina, "CEP", "80010100");
            Digitar(pagina, "Endereço", "Rua XV");
            Digitar(pagina, "Número", "100");
            Digitar(pagina, "Bairro", "Centro");
            EscolherCidade(pagina, "curi");
            Assert.Equal("Curitiba/PR", vm.Cidade.CidadeUf);

            // The failing saves come first, then a real save, which must pop back to
            // ConfiguracaoPage.
            SalvarSemResposta(vm.SalvarCommand);
            Executar(() => vm.SalvarCommand.Execute(null));
            Esperar(() => Atual() is ConfiguracaoPage);
            // The CNPJ is stored masked, not as bare digits.
            Assert.Equal("12.345.678/0001-99", (string)Banco.Complementos[id]["CnpjLoja"]);
            Assert.True(Banco.Membros.Single(m => m.Id == id).CadastroCompleto);
            Assert.True(AppConstants.Instance.Database.BuscarUsuarioPorEmail(AppConstants.Instance.UsuarioStatic.Email).Result.CadastroCompleto);

            pagina = (CadastroVendedorPage)AbrirConfiguracao(1);
            vm = Em<CadastroVendedorViewModel>(pagina);
            // Cities load asynchronously, so the form is read only once the saved city is chosen
            // again.
            Esperar(() => vm.Cidade != null);
            Assert.Equal("123.456.789-01", vm.Cpf);
            Assert.Equal(Constants.GetUrl("Storage/Profile/" + Banco.Complementos[id]["NomeImagem"]), vm.UrlPhoto);
            Digitar(pagina, "Número", "200");
            // Saving with only Número changed must keep the other fields and the same image name.
            Executar(() => vm.SalvarCommand.Execute(null));
            Esperar(() => (string)Banco.Complementos[id]["Numero"] == "200");
            Assert.Equal("Rua XV", (string)Banco.Complementos[id]["Endereco"]);
            Assert.Equal(vm.NomeImagem, (string)Banco.Complementos[id]["NomeImagem"]);
            Assert.NotNull(vm.NomeImagem);
        }

        [Fact]
        public void LojistaSalvaEReabreComOsValores()
        {
            Entrar("Lojista");
            var id = AppConstants.Instance.UsuarioStatic.Id;
            var pagina = AbrirConfiguracao(1);
            var vm = Em<CadastroLojaViewModel>(pagina);
            Digitar(pagina, "CNPJ", "12345678000199");
            Digitar(pagina, "CEP", "01001000");
            Digitar(pagina, "Número", "9");
            Digitar(pagina, "Bairro", "Sé");
            Executar(() => vm.SalvarCommand.Execute(null));
            // Only Endereço and the city are missing, so the save must stop on the address error.
            Assert.Equal("Informe o endereço.", vm.EnderecoErro);

            Digitar(pagina, "Endereço", "Praça da Sé");
            EscolherCidade(pagina, "paulo");
            SalvarSemResposta(vm.SalvarCommand);
            Executar(() => vm.SalvarCommand.Execute(null));
            Esperar(() => Atual() is ConfiguracaoPage);
            Assert.Equal("12.345.678/0001-99", (string)Banco.Complementos[id]["CpfCnpj"]);

            vm = Em<CadastroLojaViewModel>(AbrirConfiguracao(1));
            Esperar(() => vm.Cidade != null);
            Assert.Equal("São Paulo/SP", vm.Cidade.CidadeUf);
            Assert.Equal("Praça da Sé", vm.Endereco);
        }

        [Fact]
        public void DesignerSalvaEReabreComOsValores()
        {
            Entrar("ArquitetoDesigner");
            var id = AppConstants.Instance.UsuarioStatic.Id;
            var pagina = AbrirConfiguracao(1);
            var vm = Assert.IsType<CadastroDesignerViewModel>(Em<object>(pagina));
            Digitar(pagina, "CPF", "98765432100");
            Digitar(pagina, "CEP", "90010000");
            Digitar(pagina, "Endereço", "Av. Borges");
            Digitar(pagina, "Número", "5");
            Digitar(pagina, "Bairro", "Centro");
            EscolherCidade(pagina, "porto");
            Executar(() => vm.SalvarCommand.Execute(null));
            Assert.Equal("Informe o CREA/ADB.", vm.CreaAdbErro);

            Digitar(pagina, "CREA/ADB", "A-123");
            // Set on the view model directly, with no control touched.
            vm.SexoId = 1;
            SalvarSemResposta(vm.SalvarCommand);
            Executar(() => vm.SalvarCommand.Execute(null));
            Esperar(() => Atual() is ConfiguracaoPage);
            Assert.Equal("A-123", (string)Banco.Complementos[id]["CreaAdb"]);
            Assert.True(Banco.Membros.Single(m => m.Id == id).CadastroCompleto);

            vm = Em<CadastroDesignerViewModel>(AbrirConfiguracao(1));
            Esperar(() => vm.Cidade != null);
            Assert.Equal(("987.654.321-00", 1, "Porto Alegre/RS"), (vm.Cpf, vm.SexoId, vm.Cidade.CidadeUf));
        }
    }
}
