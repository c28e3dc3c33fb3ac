/*
 * Drives the forgot-password screen. EnviarCommand clears old errors, validates the view model,
 * and posts Email to the server's reset route. It then reports the outcome in dialogs and pops the
 * page on success. Validation messages go to EmailErro for the view to bind, and VoltarCommand
 * only pops the page. Dispose releases the rest service, so the view model should not be used
 * after that.
 */
using Acr.UserDialogs;
using TellaRa.Data;
using TellaRa.Model;
using TellaRa.Model.Response;
using TellaRa.Util;
using TellaRa.ViewModel.Validators;
using FluentValidation;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TellaRa.ViewModel
{
    public class EsqueceuSenhaViewModel : NotificationBase, IDisposable
    {
        private readonly INavigation _navigation;
        private readonly IValidator<EsqueceuSenhaViewModel> _validator;
        private readonly BaseRestService _baseRestService;

        /// <summary>
        /// Email raises no change notice; it is read only when the command runs, by the validator
        /// and the request.
        /// </summary>
        public string Email { get; set; }
        private string _emailErro;

        public EsqueceuSenhaViewModel(INavigation navigation)
        {
            _navigation = navigation;

            _validator = new EsqueceuSenhaValidation();
            _baseRestService = new BaseRestService();
        }

        public string EmailErro
        {
            get { return _emailErro; }
            set
            {
                _emailErro = value;
                Notificar(nameof(EmailErro));
            }
        }

        #region Evento EnviarCommand
        /// <summary>
        /// Created lazily on first read and then cached, so every binding gets the same Command
        /// instance.
        /// </summary>
        private Command _enviarCommand;

        public Command EnviarCommand
        {
            get
            {
                return _enviarCommand ?? (_enviarCommand = new Command(async () => await ExecuteEnviarCommand()));
            }
        }

        private async Task ExecuteEnviarCommand()
        {
            // Clearing first keeps a message from an earlier failed attempt from staying on screen
            // once the email passes.
            LimparMensagens();

            // The validator receives the whole view model and reads Email from it.
            var result = _validator.Validate(this);
            if (result.IsValid)
            {
                // Every path that shows the loading dialog below hides it before alerting.
                UserDialogs.Instance.ShowLoading();

                // The body is an anonymous object with one Email property.
                var result2 = await _baseRestService.PostAsync("Usuario/RessetPassWd", new { Email });
                // A reply counts as delivered only with HTTP 200 and a completed response; after
                // that, the body's Success flag decides between the two alerts.
                if (result2 != null && (result2.StatusCode == System.Net.HttpStatusCode.OK && result2.ResponseStatus == ResponseStatus.Completed))
                {
                    var obj = JsonConvert.DeserializeObject<BaseResponse<OkResponse>>(result2.Content);
                    if (obj.Success)
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync("E-mail enviado com sucesso, verifique sua caixa de entrada para redefinir a senha!", "Redefinir Senha", "Ok");
                        await _navigation.PopAsync();
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync("Erro ao processar a requisição.\n", "Erro", "Ok");
                    }
                }
                else if (result2 != null)
                {
                    // Any other non-null reply has its content parsed as an error response and
                    // turned into messages by TrataErros. They are joined with "\n ", so ["A",
                    // "B"] shows as "A\n B" under the fixed heading.
                    var obj = JsonConvert.DeserializeObject<BaseResponse<Object>>(result2.Content);
                    List<string> listMessages = _baseRestService.TrataErros(obj);
                    UserDialogs.Instance.HideLoading();

                    var msg = string.Join("\n ", listMessages);

                    await UserDialogs.Instance.AlertAsync("Erro ao processar a requisição.\n" + msg, "Erro", "Ok");
                }
                else
                {
                    // A null reply gives the generic error with no details.
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync("Erro ao processar a requisição.\n", "Erro", "Ok");
                }
            }

            // This also runs after a valid submit, when Errors is empty. If several rules fail,
            // each message overwrites the last, so only the final one is shown.
            foreach (var errorItem in result.Errors)
            {
                EmailErro = errorItem.ErrorMessage;
            }
        }
        #endregion

        private void LimparMensagens()
        {
            EmailErro = string.Empty;
        }

        #region Comandos

        private Command _voltarCommand;

        public Command VoltarCommand
        {
            get
            {
                return _voltarCommand ?? (_voltarCommand = new Command(async () => 
                await ExecuteVoltarCommand()));
            }
        }

        #endregion

        private async Task ExecuteVoltarCommand()
        {
            await _navigation.PopAsync();
        }

        public void Dispose()
        {
            _baseRestService.Dispose();

            GC.SuppressFinalize(this);
        }
    }
}
