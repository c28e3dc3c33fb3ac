/*
 * Backs a store registration form for the logged-in user. Construction starts a background load of
 * the city list and then of any saved profile from the REST service. The save command awaits that
 * load before validating, so the choice between creating and updating the profile is settled
 * first. A valid save sends the profile, then asks the server to complete the registration, and
 * only then flags the cached user, stores it locally and leaves the page. Validation failures
 * reach the view through per-field error properties, and the city comes from a modal picker page.
 */
using TellaRa.Data;
using TellaRa.Model;
using TellaRa.Model.Response;
using TellaRa.View;
using TellaRa.ViewModel.Validators;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RestSharp;
using Xamarin.Forms;
using Xfx;
using Acr.UserDialogs;

namespace TellaRa.ViewModel
{
    /// <summary>
    /// Each input property's name is the name its validation failures carry into the switch in
    /// ExecuteSalvarCommand, so renaming a property also needs the matching case renamed.
    /// </summary>
    public class CadastroLojaViewModel : NotificationBase
    {
        private readonly IValidator<CadastroLojaViewModel> _validator;
        /// <summary>
        /// Used both to push the city picker modally and to pop this page after a fully successful
        /// save.
        /// </summary>
        private readonly INavigation _navigation;
        /// <summary>
        /// Stays false unless VerificarCadstro parses an OK profile response, and chooses PUT over
        /// POST when saving.
        /// </summary>
        bool _editando = false;
        /// <summary>
        /// The city list and then the saved profile, loading in the background.
        /// </summary>
        Task _carregamento;

        /// <summary>
        /// The input properties are plain auto-properties with no change notification. The view
        /// writes them through binding, and VerificarCadstro calls Notificar by hand after setting
        /// each one.
        /// </summary>
        public string Nome { get; set; }

        public string Email { get; set; }

        public string Cnpj { get; set; }

        public string Endereco { get; set; }

        public string Numero { get; set; }

        public string Cep { get; set; }

        public string Bairro { get; set; }
        
        /// <summary>
        /// Holds the current time from the constructor until a loaded profile replaces it, so a
        /// first registration sends today's date unless the user changes it.
        /// </summary>
        public DateTime DataNascimento { get; set; }

        /// <summary>
        /// Set from the loaded profile or from the city picker. ExecuteSalvarCommand reads its Id
        /// into the request.
        /// </summary>
        public Cidade Cidade { get; set; }

        public string Telefone { get; set; }

        /// <summary>
        /// Filled once by BuscaCidades with the cities whose Id is positive, then passed to the
        /// picker page as this same list.
        /// </summary>
        public List<Cidade> CidadeCollection { get; set; }

        public CadastroLojaViewModel(INavigation navigation)
        {
            _navigation = navigation;

            // Name and e-mail come from the cached logged-in user, not the server profile, and
            // neither is part of the saved request.
            Nome = AppConstants.Instance.UsuarioStatic.Nome;
            Email = AppConstants.Instance.UsuarioStatic.Email;
            CidadeCollection = new List<Cidade>();
            // The city list loads in the background, so the screen is not held meanwhile, and the
            // profile below waits for it, so the saved city is matched against a filled list. A
            // list that fails to load is reported.
            var cidades = Task.Run(async () => {
                if (!await BuscaCidades())
                    await UserDialogs.Instance.AlertAsync("Não foi possível carregar as cidades.", "Erro", "Ok");
            });

            _validator = new CadastroLojaValidation();
            DataNascimento = DateTime.Now;
            // Not awaited: the profile loads in the background and fields are set with explicit
            // notifications as it arrives; a save waits for it. HideLoading closes a loading
            // dialog that this constructor never opens.
            _carregamento = Task.Run(async () => {
                await cidades;
                await VerificarCadstro();
                UserDialogs.Instance.HideLoading();
            });
        }
        string _dataNAscimentoErro;
        /// <summary>
        /// Error texts shown beside the fields. Unlike the input properties, each error setter
        /// raises its own notification, so assigning one is enough to update the view.
        /// </summary>
        public string DataNascimentoErro
        {
            get
            {
                return _dataNAscimentoErro;
            }
            set
            {
                _dataNAscimentoErro = value;
                Notificar("DataNascimentoErro");
            }
        }

        string _nomeErro;
        public string NomeErro
        {
            get
            {
                return _nomeErro;
            }
            set
            {
                _nomeErro = value;
                Notificar("NomeErro");
            }
        }

        string _emailErro;
        public string EmailErro
        {
            get
            {
                return _emailErro;
            }
            set
            {
                _emailErro = value;
                Notificar("EmailErro");
            }
        }

        string _cnpjErro;
        public string CnpjErro
        {
            get
            {
                return _cnpjErro;
            }
            set
            {
                _cnpjErro = value;
                Notificar("CnpjErro");
            }
        }

        string _enderecoErro;
        public string EnderecoErro
        {
            get
            {
                return _enderecoErro;
            }
            set
            {
                _enderecoErro = value;
                Notificar("EnderecoErro");
            }
        }

        string _numeroErro;
        public string NumeroErro
        {
            get
            {
                return _numeroErro;
            }
            set
            {
                _numeroErro = value;
                Notificar("NumeroErro");
            }
        }

        string _cepErro;
        public string CepErro
        {
            get
            {
                return _cepErro;
            }
            set
            {
                _cepErro = value;
                Notificar("CepErro");
            }
        }

        string _cidadeErro;
        public string CidadeErro
        {
            get
            {
                return _cidadeErro;
            }
            set
            {
                _cidadeErro = value;
                Notificar("CidadeErro");
            }
        }

        string _bairroErro;
        public string BairroErro
        {
            get
            {
                return _bairroErro;
            }
            set
            {
                _bairroErro = value;
                Notificar("BairroErro");
            }
        }

        /// <summary>
        /// Appends the server's cities to CidadeCollection and returns true only on an OK,
        /// completed response. A null response, another status or any exception gives false,
        /// including a body that deserializes to null, which makes Where throw. Because it appends,
        /// a second call would add every city again.
        /// </summary>
        async Task<bool> BuscaCidades()
        {
            try
            {
                var Cidades = await App.RestService.GetAsync("Cidade", "", true);
                if (Cidades != null)
                {
                    if (Cidades.StatusCode == System.Net.HttpStatusCode.OK && (Cidades.ResponseStatus == ResponseStatus.Completed))
                    {
                        var list = JsonConvert.DeserializeObject<List<Cidade>>(Cidades.Content);
                        CidadeCollection.AddRange(list.Where(x => x.Id > 0));

                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        ICommand _salvarCommand;

        /// <summary>
        /// Returns false for failed validation, a missing response or an exception. It returns true
        /// once a response came back, whether that response reported success or errors that were
        /// shown to the user. Every path after ShowLoading hides the loading dialog before its
        /// alert.
        /// </summary>
        async Task<bool> ExecuteSalvarCommand()
        {
            // A save made while the saved profile still loads waits for it, so it updates that
            // profile rather than creating another.
            await _carregamento;
            LimparMensagens();
            var validator = _validator.Validate(this);

            if (validator.IsValid)
            {
                UserDialogs.Instance.ShowLoading("Enviando...");
                // Only the complement fields are sent. The current user's Id fills both UsuarioId
                // and IdUsuarioAlteracao, and Cnpj travels as CpfCnpj, the name VerificarCadstro
                // reads it back from.
                var req = new { UsuarioId = AppConstants.Instance.UsuarioStatic.Id, CidadeId = Cidade.Id, CpfCnpj = Cnpj, Endereco = Endereco, Bairro = Bairro, DataNascimento = DataNascimento, Numero = Numero, Cep = Cep, Telefone = Telefone, IdUsuarioAlteracao = AppConstants.Instance.UsuarioStatic.Id };

                try
                {
                    IRestResponse response;
                    // The same body goes to a POST for a first registration, or to a PUT on the
                    // user's own path once a profile has been loaded.
                    if (!_editando)
                        response = await App.RestService.PostAsync("Usuario/Complemento", req, true);
                    else
                        response = await App.RestService.PutAsync($"Usuario/Complemento/{AppConstants.Instance.UsuarioStatic.Id}", req, true);

                    // Success needs a non-null response, HTTP 200 and a completed transport; any
                    // other response takes the error branch below.
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && (response.ResponseStatus == ResponseStatus.Completed))
                    {
                        var okReturn = JsonConvert.DeserializeObject<BaseResponse<OkResponse>>(response.Content);
                        
                        IRestResponse responseCompletar;
                        // Made only after the profile save succeeded, this second request asks the
                        // server to complete the registration for this user.
                        responseCompletar = await App.RestService.PostAsync($"Usuario/CompletarCadastro/{AppConstants.Instance.UsuarioStatic.Id}", new { IdUsuario = AppConstants.Instance.UsuarioStatic.Id }, true);
                    
                        if (responseCompletar != null && responseCompletar.StatusCode == System.Net.HttpStatusCode.OK && (responseCompletar.ResponseStatus == ResponseStatus.Completed))
                        {
                            // The local flag is set and stored only once the server has completed
                            // the registration.
                            AppConstants.Instance.UsuarioStatic.CadastroCompleto = true;
                            Usuario UsuarioSelecionado = AppConstants.Instance.UsuarioStatic;
                            // The cached user object itself is stored, so the local database and
                            // AppConstants hold the same completed flag.
                            await AppConstants.Instance.Database.AtualizarUsuarioAsync(UsuarioSelecionado);
                            UserDialogs.Instance.HideLoading();
                            await UserDialogs.Instance.AlertAsync("Cadastro atualizado com sucesso!", "Cadastro", "Ok");
                            // The form is left only on full success; every error path keeps the
                            // page open so the user can try again.
                            await _navigation.PopAsync();
                        }
                        else
                        {
                            // With no response, the loading dialog is hidden and the user alerted.
                            if (responseCompletar == null)
                            {
                                UserDialogs.Instance.HideLoading();
                                await UserDialogs.Instance.AlertAsync("Encontramos um problema ao efetuar o cadastro, por favor tente novamente mais tarde!", "Erro", "Ok");
                                return false;
                            }
                        
                            // The error body is parsed as a generic BaseResponse, and TrataErros
                            // turns it into messages. Joined with "\n ", the messages "A" and "B"
                            // show as "A", then a line break, then " B".
                            var retornoErro = JsonConvert.DeserializeObject<BaseResponse<object>>(responseCompletar.Content);
                            var listRetorno = App.RestService.TrataErros(retornoErro);
                            UserDialogs.Instance.HideLoading();
                            string messagem = string.Join("\n ", listRetorno);
                            await UserDialogs.Instance.AlertAsync(messagem, "Erro", "Ok");
                        }
                    }
                    else
                    {
                        if (response == null)
                        {
                            UserDialogs.Instance.HideLoading();
                            await UserDialogs.Instance.AlertAsync("Encontramos um problema ao efetuar o cadastro, por favor tente novamente mais tarde!", "Erro", "Ok");
                            return false;
                        }

                        // Same message handling for a failed profile save; CompletarCadastro is
                        // not requested in this case.
                        var retornoErro = JsonConvert.DeserializeObject<BaseResponse<object>>(response.Content);
                        var listRetorno = App.RestService.TrataErros(retornoErro);
                        UserDialogs.Instance.HideLoading();
                        string messagem = string.Join("\n ", listRetorno);
                        await UserDialogs.Instance.AlertAsync(messagem, "Erro", "Ok");
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception from the requests, parsing, local storage or navigation ends
                    // here with a generic alert and false.
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync("Encontramos um problema ao efetuar o cadastro, por favor tente novamente mais tarde!", "Erro", "Ok");
                    return false;
                }
            }
            else
            {
                // Each failure's PropertyName picks the error property to fill. When a property
                // has several failures, the last one overwrites the others, and names with no
                // case, such as Telefone, show nothing.
                foreach (ValidationFailure falha in validator.Errors)
                {
                    switch (falha.PropertyName)
                    {
                        case "Email":
                            EmailErro = falha.ErrorMessage;
                            break;
                        case "Nome":
                            NomeErro = falha.ErrorMessage;
                            break;
                        case "DataNascimento":
                            DataNascimentoErro = falha.ErrorMessage;
                            break;
                        case "Cnpj":
                            CnpjErro = falha.ErrorMessage;
                            break;
                        case "Endereco":
                            EnderecoErro = falha.ErrorMessage;
                            break;
                        case "Numero":
                            NumeroErro = falha.ErrorMessage;
                            break;
                        case "Cidade":
                            CidadeErro = falha.ErrorMessage;
                            break;
                        case "Cep":
                            CepErro = falha.ErrorMessage;
                            break;
                        case "Bairro":
                            BairroErro = falha.ErrorMessage;
                            break;
                        default:
                            break;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Runs before each validation so that messages from an earlier attempt disappear. The
        /// chained assignment goes through every listed setter, each of which notifies.
        /// </summary>
        void LimparMensagens()
        {
            NomeErro = BairroErro = EmailErro = CnpjErro = CepErro = DataNascimentoErro = EnderecoErro = NumeroErro = CidadeErro = string.Empty;
        }
        /// <summary>
        /// Returns true whenever the request finishes without an exception, whether or not a
        /// profile came back. A non-OK status leaves the form blank and _editando false, so the
        /// next save posts. _editando is set before the fields, so a parsed OK body switches saves
        /// to PUT.
        /// </summary>
        async Task<bool> VerificarCadstro()
        {
            try
            {
                var Cadastro = await App.RestService.GetAsync($"Usuario/Complemento/{AppConstants.Instance.UsuarioStatic.Id}", "", true);
                if (Cadastro != null)
                {
                    if (Cadastro.StatusCode == System.Net.HttpStatusCode.OK && (Cadastro.ResponseStatus == ResponseStatus.Completed))
                    {
                        // Data and Data.Cidade are read without null checks; if either is null,
                        // the resulting exception reaches the catch, which returns false.
                        var _cadastro = JsonConvert.DeserializeObject<BaseResponse<UsuarioComplemento>>(Cadastro.Content);
                        _editando = true;

                        Bairro = _cadastro.Data.Bairro;
                        Notificar("Bairro");

                        Cnpj = _cadastro.Data.CpfCnpj;
                        Notificar("Cnpj");

                        Cep = _cadastro.Data.Cep;
                        Notificar("Cep");

                        Endereco = _cadastro.Data.Endereco;
                        Notificar("Endereco");

                        Numero = _cadastro.Data.Numero;
                        Notificar("Numero");

                        DataNascimento = _cadastro.Data.DataNascimento;
                        Notificar("DataNascimento");

                        Telefone = _cadastro.Data.Telefone;
                        Notificar("Telefone");

                        // Matches on city/state text, case-insensitively. If nothing matches,
                        // FirstOrDefault returns null and Cidade stays unset, to be picked again.
                        // On a match, the server's city object is assigned, not the collection
                        // entry. OrderBy(x => x) needs Cidade to be comparable.
                        var Cidade = CidadeCollection.Where(x => x.CidadeUf.ToLower().Equals(_cadastro.Data.Cidade.CidadeUf.ToLower())).OrderBy(x => x).FirstOrDefault();
                        if (Cidade?.Id > 0)
                            this.Cidade = _cadastro.Data.Cidade;
                        Notificar("Cidade");
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, from the request through the city match, returns false. The
                // constructor's task does not look at the result.
                return false;
            }
        }

        /// <summary>
        /// Created on first read and then cached. The Boolean returned by ExecuteSalvarCommand is
        /// discarded.
        /// </summary>
        public ICommand SalvarCommand
        {
            get
            {
                return _salvarCommand ?? (_salvarCommand = new Command(async () =>
                {
                    await ExecuteSalvarCommand();
                }));
            }
        }

        ICommand _startCidadesCommand;

        /// <summary>
        /// Opens the city picker. Like SalvarCommand, it is built once and reused.
        /// </summary>
        public ICommand StartCidades
        {
            get
            {
                return _startCidadesCommand ?? (_startCidadesCommand = new Command(async () =>
                {
                    await StartCall();
                }));
            }
        }

        /// <summary>
        /// Each call builds a new picker page over the same CidadeCollection and subscribes
        /// HandleSucceeded to its Succeeded event.
        /// </summary>
        async Task StartCall()
        {
            CidadesPage show = new CidadesPage(CidadeCollection);
            show.Succeeded += HandleSucceeded;
            await _navigation.PushModalAsync(show, true);
        }
        /// <summary>
        /// Treats sender as the picked city, so the cast throws for a sender of any other type.
        /// Cidade does not notify by itself, which is why Notificar is called here.
        /// </summary>
        void HandleSucceeded(object sender, EventArgs e)
        {
            this.Cidade = (Cidade)sender;
            Notificar("Cidade");
        }
    }
}
