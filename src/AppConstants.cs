/*
 * Keeps one shared instance that holds the signed-in user, a lazily opened SQLite database and the
 * push-notification device registration. CarregaDadosDoUsuario reads the stored email, looks the
 * user up in SQLite and, if it is not there, fetches it from the API and saves the user, menus and
 * profiles locally. When the user is found locally, menus and profiles are reloaded from SQLite
 * and a refresh from the API starts in the background. The method then sets UsuarioStatic, which
 * raises a change notification, and subscribes to push topics. On first access it also registers
 * the device before subscribing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TellaRa.Data;
using TellaRa.Model;
using TellaRa.Util;
using TellaRa.ViewModel;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using RestSharp;
namespace TellaRa
{
    public class AppConstants : NotificationBase
    {
        static AppConstants _instance;
        Usuario _usuario;
        /// <summary>
        /// Static, so the connection is shared by every caller until FexarConexaoSqlite clears it.
        /// </summary>
        static SqliteDatabase _database;

        AppConstants()
        {
            
        }

        public static AppConstants Instance
        {
            get
            {
                // Builds the object on the first read and returns that same object on every later
                // read.
                return _instance ?? (_instance = new AppConstants());
            }
        }

        public Usuario UsuarioStatic
        {
            get
            {
                return _usuario;
            }
            set
            {
                _usuario = value;
                // Notifies listeners only after the field holds the new value, so they read the
                // updated user.
                Notificar("UsuarioStatic");
            }
        }

        public SqliteDatabase Database
        {
            get
            {
                if (_database == null)
                {
                    var sqliteFilename = "TellaRaSQLite.db3";
                    // The file lives in the local application data folder, for example
                    // <folder>/TellaRaSQLite.db3, and is opened on the first read of this
                    // property.
                    string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    var path = Path.Combine(documentsPath, sqliteFilename);
                    _database = new SqliteDatabase(path);
                }
                return _database;
            }
        }

        public async Task<Usuario> CarregaDadosDoUsuario()
        {
            var email = Armazenamento.Instance.LoadApplicationProperty<string>("email");
            var nome = Armazenamento.Instance.LoadApplicationProperty<string>("nome");

            // SQLite is checked first; the API is asked only when no local row matches the email.
            var userDb = await Database.BuscarUsuarioPorEmail(email);

            if (userDb == null)
            {
                userDb = await BuscarUsuarioApi(email);
                // A member the server does not answer for is left unloaded.
                if (userDb == null)
                    return null;

                // Saves the user, then each menu and profile one at a time, each awaited before
                // the next.
                await Database.SalvarUsuarioAsync(userDb);
                foreach (Menu x in userDb.Menus)
                {
                    await Database.SalvarMenuAsync(x);
                }
                foreach (Perfil y in userDb.Perfis)
                {
                    await Database.SalvarPerfilAsync(y);
                }

                // The name is stored only when none was saved before, so an existing name is kept.
                if (nome == null)
                    await Armazenamento.Instance.SaveApplicationProperty("nome", userDb.Nome);
            }
            else
            {
                // Atualizo os menus com os retornados da base sqlite
                userDb.Menus = await Database.BuscarMenusAsync();
                userDb.Perfis = await Database.BuscarPerfilsAsync();

                // Not awaited, so loading continues while the refresh runs; its delete reads
                // _usuario when its request completes, not when it is called.
                AtualizarUsuario(email);
            }

            UsuarioStatic = userDb;

            // The first-access path posts the device once without a token before subscribing; both
            // paths subscribe.
            if (Constants.PrimeiroAcesso)
            {
                CadastraDispositivo();
                CadastraDispositivoToken();
            }
            else
            {
                CadastraDispositivoToken();
            }

            return userDb;
        }

        public void CadastraDispositivoToken()
        {
            CrossFirebasePushNotification.Current.Subscribe("Geral");
            CrossFirebasePushNotification.Current.Subscribe("Promocoes");
            CrossFirebasePushNotification.Current.Subscribe("Lancamentos");
            CrossFirebasePushNotification.Current.Subscribe("Dicas");

            // Each call adds another handler, and every attached handler posts the device when the
            // token refreshes.
            CrossFirebasePushNotification.Current
                .OnTokenRefresh += async (s, p) =>
            {
                var Token = p.Token;
                var Plataforma = Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform;
                var Id = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                var Fabricante = Plugin.DeviceInfo.CrossDeviceInfo.Current.Manufacturer;
                var DeviceName = Plugin.DeviceInfo.CrossDeviceInfo.Current.DeviceName;
                var Modelo = Plugin.DeviceInfo.CrossDeviceInfo.Current.Model;
                var AppVersion = Plugin.DeviceInfo.CrossDeviceInfo.Current.AppVersion;
                var VersionNumber = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version;

                var dispositivo = new
                {
                    Uuid = Id,
                    UsuarioId = UsuarioStatic == null ? 2 : UsuarioStatic.Id,
                    Plataforma,
                    DeviceName,
                    Fabricante,
                    Modelo,
                    AppVersion,
                    VersionNumber,
                    NivelAcesso = 1,
                    CriadoAuthor = UsuarioStatic == null ? 2 : UsuarioStatic.Id,
                    Token
                };

                var device =
                    await App.RestService.PostAsync(string.Format("Dispositivo"), dispositivo, true);
            };

        }

        public void CadastraDispositivo()
        {
            var Plataforma = Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform;
            var Id = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
            var Fabricante = Plugin.DeviceInfo.CrossDeviceInfo.Current.Manufacturer;
            var DeviceName = Plugin.DeviceInfo.CrossDeviceInfo.Current.DeviceName;
            var Modelo = Plugin.DeviceInfo.CrossDeviceInfo.Current.Model;
            var AppVersion = Plugin.DeviceInfo.CrossDeviceInfo.Current.AppVersion;
            var VersionNumber = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version;

            var dispositivo = new
            {
                Uuid = Id,
                UsuarioId = UsuarioStatic.Id,
                Plataforma,
                DeviceName,
                Fabricante,
                Modelo,
                AppVersion,
                VersionNumber,
                NivelAcesso = 1,
                CriadoAuthor = UsuarioStatic.Id,
                Token = ""
            };

            // The returned task is not awaited, so the method returns before the post finishes.
            var device = App.RestService.PostAsync(string.Format("Dispositivo"), dispositivo, true);
        }

        public static void FexarConexaoSqlite()
        {
            // Only drops the cached reference; the next Database read opens a new SqliteDatabase.
            _database = null;
        }

        public async Task<Usuario> BuscarUsuarioApi(string email)
        {
            var response = await App.RestService.GetAsync(string.Format("Usuario/Email/{0}", email), "", true);

            if (response == null)
                return null;

            // Any status other than 200, or a request that did not complete, yields null.
            if (response.StatusCode != System.Net.HttpStatusCode.OK ||
                response.ResponseStatus != ResponseStatus.Completed)
                return null;

            // The body is wrapped in BaseResponse, and Data carries the user, which may itself be
            // null.
            var valor = JsonConvert.DeserializeObject<BaseResponse<Usuario>>(response.Content);

            return valor.Data;
        }

        private async void AtualizarUsuario(string email)
        {
            var response = await App.RestService.GetAsync(string.Format("Usuario/Email/{0}", email), "", true);

            if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK &&
                response.ResponseStatus == ResponseStatus.Completed)
            {
                var valor = JsonConvert.DeserializeObject<BaseResponse<Usuario>>(response.Content);
                var user = valor.Data;

                if (user != null)
                {
                    // Deletes the old row and then saves the fetched one to replace it; menus and
                    // profiles are left as they are.
                    await Database.DeleteUsuarioAsync(_usuario);
                    await Database.SalvarUsuarioAsync(user);
                }
            }
        }
    }
}
