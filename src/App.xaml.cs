/*
 * Chooses the app's first page and wires up Firebase push handling. The constructor reads a stored
 * token: with no token it shows the login page, with a token but no connection it shows a
 * connection page, and otherwise it loads the user's data before showing the master-detail main
 * page. OnStart registers for push notifications. Opening a notification that carries a body shows
 * a modal notification page, with either a web view of its url or its message and title.
 */
using TellaRa.Data;
using TellaRa.Util;
using TellaRa.View;
using DLToolkit.Forms.Controls;
using Plugin.FirebasePushNotification.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TellaRa
{
    public partial class App : Application
    {
        /// <summary>
        /// One shared BaseRestService, built on the first read of this property and returned on
        /// every later read.
        /// </summary>
        public static BaseRestService RestService
        {
            get
            {
                return _baseRestService ?? (_baseRestService = new BaseRestService());
            }
        }

        private static BaseRestService _baseRestService;

        public App()
        {
            InitializeComponent();
            FlowListView.Init();

            // The token is read only here, from the stored application properties under the key
            // "token"; null or empty means the user is not logged in.
            Constants.Token = Armazenamento.Instance.LoadApplicationProperty<string>("token");

            if (Constants.Token == null || Constants.Token.Equals(string.Empty))
            {
                MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                // A saved token is not enough: without a connection the connection page is shown
                // and no user data is loaded.
                if (!App.RestService.TemConexao())
                {
                    MainPage = new NavigationPage(new ConexaoPage());
                }
                else
                {
                    Constants.IsLogin = true;
                    // Wait blocks the constructor until CarregaDadosDoUsuario finishes, so
                    // MasterDetailPageMain is only created after the user's data has loaded.
                    Task.Run(async () =>
                    {
                        await AppConstants.Instance.CarregaDadosDoUsuario();
                    }).Wait();

                    MainPage = new MasterDetailPageMain();
                }
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts

            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.RegisterForPushNotifications();
            //Handle push notification when user is using the app
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                try
                {
                    if (p.Data.ContainsKey("body"))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                        });
                    }

                }
                catch { }
            };


            //Handle push notification when user opens the app from the push notification
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                // Only notifications whose data has a "body" key open a page; others are ignored
                // here.
                if (p.Data.ContainsKey("body"))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var notificacaoPage = new NotificacaoPage();

                        // A "url" key wins over message and title: the page content becomes a web
                        // view and Navegacao is false, while without it Navegacao is true and
                        // message and title are set when present.
                        if (p.Data.ContainsKey("url"))
                        {
                            var url = new WebView { Source = new UrlWebViewSource { Url = $"{p.Data["url"]}" } };
                            notificacaoPage.Content = url;
                            notificacaoPage.Navegacao = false;
                        }
                        else
                        {
                            notificacaoPage.Navegacao = true;
                            if (p.Data.ContainsKey("message"))
                            {
                                notificacaoPage.Message = $"{p.Data["message"]}";
                            }
                            if (p.Data.ContainsKey("titulo"))
                            {
                                notificacaoPage.Titulo = $"{p.Data["titulo"]}";
                            }
                        }
                        var navPage = new NavigationPage(notificacaoPage);
                        // Neither call is awaited; the current modal is asked to close before the
                        // new notification page is pushed.
                        Application.Current.MainPage.Navigation.PopModalAsync();
                        Application.Current.MainPage.Navigation.PushModalAsync(navPage);
                    });
                }
            };

            //Handle push notification deleted
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {
            };
        }

        /// <summary>
        /// Nothing is saved or restored on sleep or resume.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
