using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using Host;
using Microsoft.AspNetCore.Builder;
using Plugin.FirebasePushNotification;
using System.Reflection;
using TellaRa;
using TellaRa.Util;
using TellaRa.View;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TellaRa.Tests
{
    /// <summary>
    /// The app as the platform stand-in starts it, against the back end stand-in started in this
    /// process on a free loopback port, with its data in a folder of its own.
    /// </summary>
    public static class Ambiente
    {
        static readonly StringWriter Texto = new StringWriter();
        static int _contador;

        public static string Servidor { get; }

        static Ambiente()
        {
            var pasta = Path.Combine(Path.GetTempPath(), "tellara-testes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", pasta);
            Console.SetOut(TextWriter.Synchronized(Texto));

            var api = ApiServer.Program.Criar(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            api.StartAsync().Wait();
            Servidor = api.Urls.First() + "/";
            Constants.UrlBase = Servidor;
            Plataforma.Iniciar();
        }

        public static string Saida
        {
            get
            {
                lock (Texto)
                    return Texto.ToString();
            }
        }

        /// <summary>
        /// An address where nothing answers: the app gets no response.
        /// </summary>
        public const string SemConexao = "http://127.0.0.1:1/";

        /// <summary>
        /// Whether the loading indicator shows: it was shown last and not hidden since.
        /// </summary>
        public static bool Carregando => Saida.LastIndexOf("[Carregando]") > Saida.LastIndexOf("[Carregado]");

        /// <summary>
        /// Runs with the app pointed at another back end, then at the stand-in again.
        /// </summary>
        public static void ComServidor(string endereco, Action acao)
        {
            Constants.UrlBase = endereco;
            try
            {
                acao();
            }
            finally
            {
                Constants.UrlBase = Servidor;
            }
        }

        /// <summary>
        /// A back end of its own on a free loopback port, with the routes given; its address.
        /// </summary>
        public static string OutroServidor(Action<WebApplication> rotas)
        {
            var api = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            rotas(api);
            api.StartAsync().Wait();
            return api.Urls.First() + "/";
        }

        public static string EmailNovo() => $"membro{Interlocked.Increment(ref _contador)}@teste.example";

        /// <summary>
        /// Clears the stored session and the local database, then starts the app as the phone does.
        /// </summary>
        public static App Iniciar(bool limpar = true, bool perguntarCadastro = false)
        {
            _ = Servidor;
            Thread.Sleep(100);
            lock (Texto)
                Texto.GetStringBuilder().Clear();

            // On the main thread, after the saves that the last run queued there.
            return Plataforma.Executar(() =>
            {
                // A new process: only the stored properties and the database outlive it.
                Constants.EstaAbrindoOApp = perguntarCadastro;
                AppConstants.Instance.UsuarioStatic = null;
                Constants.Token = null;
                Constants.IsLogin = Constants.PrimeiroAcesso = false;
                foreach (var evento in typeof(CrossFirebasePushNotification).GetEvents())
                    typeof(CrossFirebasePushNotification).GetField(evento.Name, BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(CrossFirebasePushNotification.Current, null);
                if (limpar)
                {
                    File.Delete(Path.Combine(Plataforma.PastaDados, "TellaRa.properties.xml"));
                    AppConstants.Instance.Database.ApagarDatabase();
                }
                var app = new App();
                Plataforma.Abrir(app);
                app.SendStart();
                return app;
            });
        }

        /// <summary>
        /// Signs a new member up at the back end, then signs in through LoginPage.
        /// </summary>
        public static string Entrar(string perfil = "Vendedor", bool perguntarCadastro = false)
        {
            var email = EmailNovo();
            new HttpClient().PostAsJsonAsync(Servidor + "Usuario",
                new { Nome = "Ana Souza", Email = email, Password = "segredo1", ConfirmPassword = "segredo1", PerfilId = perfil }).Wait();
            Iniciar(perguntarCadastro: perguntarCadastro);
            var vm = Em<ViewModel.LoginPageViewModel>(Atual());
            vm.Email = email;
            vm.Senha = "segredo1";
            Plataforma.Executar(() => vm.EntrarCommand.Execute(null));
            Esperar(() => Application.Current.MainPage is MasterDetailPageMain);
            return email;
        }

        /// <summary>
        /// Starts with a saved session whose member neither the local database nor the server has.
        /// </summary>
        public static void IniciarSemMembro()
        {
            Entrar();
            Executar(() => Armazenamento.Instance.SaveApplicationProperty("email", "ninguem@teste.example").Wait());
            AppConstants.Instance.Database.ApagarDatabase();
            Iniciar(limpar: false);
        }

        public static void Esperar(Func<bool> condicao, int segundos = 10)
        {
            var limite = DateTime.Now.AddSeconds(segundos);
            while (!Plataforma.Executar(condicao))
            {
                if (DateTime.Now > limite)
                    throw new TimeoutException("A condição não foi atingida. Saída:\n" + Saida);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The page on top: the last modal, else the current page of the navigation shown.
        /// </summary>
        public static Page Atual()
        {
            return Plataforma.Executar(() =>
            {
                var principal = Application.Current.MainPage;
                var modal = principal.Navigation.ModalStack.LastOrDefault();
                var pagina = modal ?? (principal is MasterDetailPage menu ? menu.Detail : principal);
                while (pagina is NavigationPage nav)
                    pagina = nav.CurrentPage;
                return pagina;
            });
        }

        public static T Em<T>(BindableObject objeto) => Plataforma.Executar(() => (T)objeto.BindingContext);

        public static T Achar<T>(Element raiz) where T : Element =>
            Plataforma.Executar(() => raiz.Descendants().OfType<T>().First());

        public static void Executar(Action acao) => Plataforma.Executar(acao);

        public static T Executar<T>(Func<T> funcao) => Plataforma.Executar(funcao);
    }
}
