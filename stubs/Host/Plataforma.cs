// Stand-in for the phone's platform project (Android/iOS): it does what the platform does for the
// shared code and no more. It runs a main thread, installs Device.PlatformServices, the idiom, the
// system resources and the Application.Properties store (a file kept between runs), marks each
// page it shows as a renderer would, prints each page shown, each alert (answered with its accept
// button), each address opened and each "Share" message.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TellaRa.Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public static class Plataforma
    {
        static readonly BlockingCollection<Action> Fila = new BlockingCollection<Action>();
        static readonly HashSet<Page> Vigiadas = new HashSet<Page>();
        static readonly PropertyInfo PlataformaHabilitada =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        static Thread _principal;

        public static string PastaDados =>
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

        /// <summary>
        /// Instala a plataforma e inicia a thread principal; só a primeira chamada tem efeito.
        /// </summary>
        public static void Iniciar()
        {
            if (_principal != null)
                return;

            Directory.CreateDirectory(PastaDados);
            _principal = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new ContextoPrincipal());
                foreach (var acao in Fila.GetConsumingEnumerable())
                {
                    try
                    {
                        acao();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine($"[Erro] {e}");
                    }
                }
            }) { IsBackground = true, Name = "Principal" };
            _principal.Start();

            Device.PlatformServices = new Servicos();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Recursos>();
            DependencyService.Register<IDeserializer, Propriedades>();

            MessagingCenter.Subscribe<Page, AlertArguments>(Fila, Page.AlertSignalName, (pagina, alerta) =>
            {
                Console.WriteLine($"[Alerta] {alerta.Title}: {alerta.Message} -> {alerta.Accept ?? alerta.Cancel}");
                // Each alert is answered at once, with accept when it has one and cancel
                // otherwise, where on a phone the user's choice decides.
                alerta.SetResult(alerta.Accept != null);
            });
            MessagingCenter.Subscribe<Shared>(Fila, "Share", shared =>
                Console.WriteLine($"[Compartilhar] {shared.Titulo} | {shared.Descricao} | {shared.UrlPdf} | {shared.Imagens.Count} imagem(ns)"));
        }

        /// <summary>
        /// Executa na thread principal e espera o resultado.
        /// </summary>
        public static T Executar<T>(Func<T> funcao)
        {
            if (Thread.CurrentThread == _principal)
                return funcao();

            var resultado = new TaskCompletionSource<T>();
            Fila.Add(() =>
            {
                try
                {
                    resultado.SetResult(funcao());
                }
                catch (Exception e)
                {
                    resultado.SetException(e);
                }
            });
            return resultado.Task.GetAwaiter().GetResult();
        }

        public static void Executar(Action acao)
        {
            Executar(() =>
            {
                acao();
                return true;
            });
        }

        /// <summary>
        /// Passa a mostrar as páginas do aplicativo: a principal, as empilhadas e as modais.
        /// </summary>
        public static void Abrir(Application app)
        {
            app.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    app.MainPage?.SendDisappearing();
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Mostrar(app.MainPage);
            };
            app.ModalPushed += (s, e) => Mostrar(e.Modal);
            app.ModalPopped += (s, e) => e.Modal.SendDisappearing();
            Mostrar(app.MainPage);
        }

        static void Mostrar(Page pagina)
        {
            if (pagina == null)
                return;

            PlataformaHabilitada.SetValue(pagina, true);
            var nova = Vigiadas.Add(pagina);
            if (pagina is NavigationPage nav)
            {
                if (nova)
                {
                    nav.Pushed += (s, e) =>
                    {
                        var pilha = nav.Navigation.NavigationStack;
                        if (pilha.Count > 1)
                            pilha[pilha.Count - 2].SendDisappearing();
                        Mostrar(e.Page);
                    };
                    nav.Popped += (s, e) =>
                    {
                        e.Page.SendDisappearing();
                        Mostrar(nav.CurrentPage);
                    };
                }
                Mostrar(nav.CurrentPage);
            }
            else if (pagina is MasterDetailPage menu)
            {
                if (nova)
                {
                    menu.PropertyChanging += (s, e) =>
                    {
                        if (e.PropertyName == nameof(MasterDetailPage.Detail))
                            menu.Detail?.SendDisappearing();
                    };
                    menu.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == nameof(MasterDetailPage.Detail))
                            Mostrar(menu.Detail);
                    };
                }
                Mostrar(menu.Master);
                Mostrar(menu.Detail);
            }
            else
            {
                Console.WriteLine($"[Página] {pagina.GetType().Name} \"{pagina.Title}\"");
            }
            pagina.SendAppearing();
        }

        class ContextoPrincipal : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Fila.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Executar(() => d(state));
        }

        class Relogio : Ticker
        {
            Timer _timer;

            protected override void EnableTimer() =>
                _timer = new Timer(_ => Fila.Add(() => SendSignals(16)), null, 0, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }

        class Recursos : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Application.Properties num arquivo, com DataContractSerializer como nas plataformas.
        /// </summary>
        class Propriedades : IDeserializer
        {
            static readonly DataContractSerializer Serializador = new DataContractSerializer(typeof(Dictionary<string, object>));

            static string Arquivo => Path.Combine(PastaDados, "TellaRa.properties.xml");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                IDictionary<string, object> propriedades = new Dictionary<string, object>();
                if (File.Exists(Arquivo))
                {
                    using (var arquivo = File.OpenRead(Arquivo))
                        propriedades = (Dictionary<string, object>)Serializador.ReadObject(arquivo);
                }
                return Task.FromResult(propriedades);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                lock (Serializador)
                {
                    using (var arquivo = File.Create(Arquivo))
                        Serializador.WriteObject(arquivo, new Dictionary<string, object>(properties));
                }
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// The app's own storage (the image cache), a folder in its data folder.
        /// </summary>
        class Armazenamento : IIsolatedStorageFile
        {
            static string Caminho(string path) => Path.Combine(PastaDados, "Armazenamento", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Caminho(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Caminho(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Caminho(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
                Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Caminho(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Caminho(path), mode, access, share));
        }

        class Servicos : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != _principal;

            /// <summary>
            /// Always Android and Light, whatever this machine is, where a phone reports its own
            /// system and theme setting.
            /// </summary>
            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Fila.Add(action);

            public Ticker CreateTicker() => new Relogio();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            /// <summary>
            /// Fixed sizes: Micro 10, Small 12, Large 20, any other 14; targetElementType and
            /// useOldSizes are ignored, unlike a platform, which reads its own font settings.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 12 : size == NamedSize.Large ? 20 : 14;

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                await new HttpClient().GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => new Armazenamento();

            /// <summary>
            /// The address is only printed, where a phone opens it in another app such as the
            /// browser.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine($"[Abrir] {uri}");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Fila.Add(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication()
            {
            }

            /// <summary>
            /// Every view measures 0 by 0 here, where a renderer measures its native control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(0, 0));
        }
    }
}
