/*
 * Drives the login screen. The entry command first clears the old field messages and validates the
 * view model. Only when validation passes does it post the credentials. After a successful login
 * it awaits the user-data load behind a loading dialog and replaces the application's main page.
 * Validation errors are routed by property name into EmailErro and SenhaErro, whose setters notify
 * the view. The other two commands push the sign-up and password-recovery pages onto the injected
 * navigation stack.
 */
using System;
using System.Linq;
using TellaRa.Data;
using TellaRa.Model.Response;
using TellaRa.Util;
using TellaRa.View;
using TellaRa.ViewModel.Validators;
using FluentValidation;
using FluentValidation.Results;
using System.IdentityModel.Tokens.Jwt;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Net;

namespace TellaRa.ViewModel
{
    public class LoginPageViewModel : NotificationBase
    {
        #region Atributos

        /// <summary>
        /// Built in the constructor and run against this whole view model. The error PropertyName
        /// values it produces are matched against "Email" and "Senha" in ExecuteEntrarCommand.
        /// </summary>
        private readonly IValidator<LoginPageViewModel> _validator;
        private readonly INavigation _navigation;
        private string _emailErro;
        private string _senhaErro;

        #endregion

        #region Propriedades

        /// <summary>
        /// Email and Senha raise no change notification. They are only read when the entry command
        /// validates and when LogarAsync builds the request body.
        /// </summary>
        public string Email { get; set; }

        public string Senha { get; set; }

        /// <summary>
        /// Set to empty by LimparMensagens before each attempt, then to the validator's message if
        /// this field fails.
        /// </summary>
        public string EmailErro
        {
            get { return _emailErro; }
            set
            {
                _emailErro = value;
                Notificar(nameof(EmailErro));
            }
        }

        public string SenhaErro
        {
            get { return _senhaErro; }
            set
            {
                _senhaErro = value;
                Notificar(nameof(SenhaErro));
            }
        }
        
        #endregion

        #region Comandos

        private ICommand _onSignUpCommand;
        /// <summary>
        /// Each command is created on first read and cached in its backing field, so every binding
        /// gets the same instance.
        /// </summary>
        public ICommand OnSignUpCommand => _onSignUpCommand ??
            (_onSignUpCommand = new Command(async () => await ExecuteOnSignUpCommand()));

        private ICommand _entrarCommand;
        public ICommand EntrarCommand => _entrarCommand ??
            (_entrarCommand = new Command(async () => await ExecuteEntrarCommand()));

        private ICommand _esqueceuSenhaCommand;
        public ICommand EsqueceuSenhaCommand => _esqueceuSenhaCommand ??
            (_esqueceuSenhaCommand = new Command(async () => await ExecuteEsqueceuCommand()));
        #endregion

        #region Construtor

        public LoginPageViewModel(INavigation navigation)
        {
            _navigation = navigation;
            _validator = new LoginPageValidation();
        }

        #endregion

        #region Commands

        private async Task ExecuteOnSignUpCommand()
        {
            await _navigation.PushAsync(new SignUpPage());
        }

        private async Task ExecuteEntrarCommand()
        {
            // Clearing first keeps a message from an earlier attempt from lingering once that
            // field passes.
            LimparMensagens();

            var resultValidator = _validator.Validate(this);

            if (resultValidator.IsValid)
            {
                var resultLogin = await LogarAsync();

                if (resultLogin)
                {
                    UserDialogs.Instance.ShowLoading();
                    // The user data load runs on the thread pool and is awaited, so the main page
                    // is built only after it completes and the screen is not held meanwhile.
                    await Task.Run(async () => await AppConstants.Instance.CarregaDadosDoUsuario());
                    UserDialogs.Instance.HideLoading();


                    // Replacing MainPage rather than pushing means the login page is not left on
                    // the new navigation stack.
                    Application.Current.MainPage = new MasterDetailPageMain();
                }
            }
            else
            {
                foreach (var error in resultValidator.Errors)
                {
                    // Errors for any other property are ignored. If one field has several errors,
                    // each overwrites the last, so only the final message shows.
                    switch (error.PropertyName)
                    {
                        case "Email":
                            EmailErro = error.ErrorMessage;
                            break;

                        case "Senha":
                            SenhaErro = error.ErrorMessage;
                            break;
                    }
                }
            }
        }

        private void LimparMensagens()
        {
            // The chained assignment sets both properties to empty, raising one notification for
            // each.
            EmailErro = SenhaErro = string.Empty;
        }

        private async Task ExecuteEsqueceuCommand()
        {
            await _navigation.PushAsync(new EsqueceuSenhaPage());
        }

        #endregion

        #region Métodos Auxiliares
        /// <summary>
        /// Returns true only for a 200 answer with a completed response that carries a token. A
        /// null response or any other status returns false. The loading dialog is hidden on every
        /// return path.
        /// </summary>
        private async Task<bool> LogarAsync()
        {
            UserDialogs.Instance.ShowLoading();

            // Stays empty unless the token carries an email-address claim, and that value is what
            // gets saved under "email".
            var email = string.Empty;


            // The anonymous object's property names, Email and Senha, become the field names of
            // the POST body sent to "login".
            var parameters = new
            {
                Email = Email,
                Senha = Senha
            };


            var response = await App.RestService.PostAsync("login", parameters, true);

            if (response != null)
            {
                if (response.StatusCode == HttpStatusCode.OK && response.ResponseStatus == ResponseStatus.Completed)
                {
                    var result = JsonConvert.DeserializeObject<BaseResponse<LoginResponse>>(response.Content);

                    // Token parsing is guarded, so a malformed token shows an alert instead of
                    // escaping the method. The store step below still runs, since it tests only
                    // for a null token.
                    try
                    {
                        var decodedToken = new JwtSecurityTokenHandler().ReadJwtToken(result.Data.Token);

                        // Matches the standard WS-Federation email-address claim type. The ?.Value
                        // gives null when the claim is absent.
                        email = decodedToken.Claims.FirstOrDefault(e => e.Type.Equals("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress"))?.Value;


                        // TryParse leaves usuarioId at 0 when the "Id" claim is missing or not
                        // numeric.
                        int.TryParse(decodedToken.Claims.FirstOrDefault(e => e.Type.Equals("Id"))?.Value, out int usuarioId);
                    }
                    catch (Exception)
                    {
                        await UserDialogs.Instance.AlertAsync("Falha ao carregar os dados do usuário!", "Erro", "Ok");
                    }

                    // With no token, nothing is stored and the method reports failure.
                    if (result.Data?.Token != null)
                    {
                        // The token and email are persisted through Armazenamento, and the static
                        // Constants flags are set. The side menu reads Constants.IsLogin to decide
                        // whether to offer "Sair".
                        await Armazenamento.Instance.SaveApplicationProperty("token", result.Data.Token);
                        await Armazenamento.Instance.SaveApplicationProperty("email", email);

                        Constants.Token = result.Data.Token;
                        Constants.PrimeiroAcesso = true;
                        Constants.IsLogin = true;

                
                    }

                    UserDialogs.Instance.HideLoading();

                    return result.Data?.Token != null;
                }
                else
                {
                    // Error bodies are read as BaseResponse<object>, and TrataErros turns them
                    // into messages. These are joined with a newline plus a space, so messages "a"
                    // and "b" show as "a\n b" in one alert.
                    var result = JsonConvert.DeserializeObject<BaseResponse<object>>(response.Content);

                    var messages = App.RestService.TrataErros(result);

                    // The loading dialog is hidden before the alert, so it does not sit over it.
                    UserDialogs.Instance.HideLoading();

                    var erros = String.Join("\n ", messages);

                    await UserDialogs.Instance.AlertAsync(erros, "Erro", "Ok");
                }
            }

            // Reached when the response is null, and after the error alert of the non-OK branch.
            UserDialogs.Instance.HideLoading();

            return false;
        }
        #endregion
    }
}
