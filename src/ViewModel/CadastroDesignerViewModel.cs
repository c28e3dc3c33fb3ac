/*
 * Backs the architect/designer registration form. It loads the city list and the user's saved
 * registration in the background, validates the form with CadastroDesignerValidation and sends it
 * to the server. Every save first waits for that loading, then creates the registration or updates
 * it, depending on whether a saved one was found. On success it asks the server to mark the
 * registration complete and records that locally. Error text is published per field through
 * properties that notify, while the plain form properties are announced by name only after
 * loading.
 */
using TellaRa.Util;
using TellaRa.View;
using TellaRa.ViewModel.Validators;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using TellaRa.Model;
using Xamarin.Forms;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TellaRa.Data;
using TellaRa.Model.Response;
using Acr.UserDialogs;

namespace TellaRa.ViewModel
{
    /// <summary>
    /// View model for the architect/designer sign-up screen: the salesperson flow with the CREA/ADB
    /// registration in place of the store data.
    /// </summary>
    public class CadastroDesignerViewModel : NotificationBase
    {
        /// <summary>
        /// Checks the whole view model; ExecuteSalvarCommand matches its failures to fields by
        /// PropertyName.
        /// </summary>
        private readonly IValidator<CadastroDesignerViewModel> _validator;
        private readonly INavigation _navigation;
        /// <summary>
        /// Set only when VerificarCadstro finds a saved registration; it makes saving use PUT
        /// instead of POST.
        /// </summary>
        bool _editando = false;
        /// <summary>
        /// The city list and then the saved profile, loading in the background.
        /// </summary>
        Task _carregamento;

        public CadastroDesignerViewModel(INavigation navigation)
        {
            _navigation = navigation;

            // Name and email come from the stored user and are not reloaded from the saved
            // registration.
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

            _validator = new CadastroDesignerValidation();
            // Default birth date until a saved registration replaces it.
            DataNascimento = DateTime.Now;
            _carregamento = Task.Run(async () => {
                await cidades;
                await VerificarCadstro();
                // Hides any loading dialog once both loads end, whether or not they succeeded.
                UserDialogs.Instance.HideLoading();
            });
        }

        /// <summary>
        /// These properties raise no change notification when set. Code that changes them must call
        /// Notificar itself, as VerificarCadstro and HandleSucceeded do.
        /// </summary>
        public string Nome { get; set; }

        public string Email { get; set; }

        public string Cpf { get; set; }

        public string CreaAdb { get; set; }

        public int SexoId { get; set; }

        public DateTime DataNascimento { get; set; }

        public string Endereco { get; set; }

        public string Numero { get; set; }

        public string Cep { get; set; }

        public string Bairro { get; set; }

        public Cidade Cidade { get; set; }

        public List<Cidade> CidadeCollection { get; set; }

        public string UrlPhoto { get; set; }

        public string NomeImagem { get; set; }

        string _nomeErro;
        /// <summary>
        /// Each error property raises its own change notification on set, so the bound message
        /// updates as soon as a value is assigned.
        /// </summary>
        public string NomeErro
        {
            get { return _nomeErro; }
            set
            {
                _nomeErro = value;
                Notificar("NomeErro");
            }
        }

        string _emailErro;
        public string EmailErro
        {
            get { return _emailErro; }
            set
            {
                _emailErro = value;
                Notificar("EmailErro");
            }
        }

        string _cpfErro;
        public string CpfErro
        {
            get { return _cpfErro; }
            set
            {
                _cpfErro = value;
                Notificar("CpfErro");
            }
        }

        string _creaAdbErro;
        public string CreaAdbErro
        {
            get { return _creaAdbErro; }
            set
            {
                _creaAdbErro = value;
                Notificar("CreaAdbErro");
            }
        }

        string _dataNascimentoErro;
        public string DataNascimentoErro
        {
            get { return _dataNascimentoErro; }
            set
            {
                _dataNascimentoErro = value;
                Notificar("DataNascimentoErro");
            }
        }

        string _enderecoErro;
        public string EnderecoErro
        {
            get { return _enderecoErro; }
            set
            {
                _enderecoErro = value;
                Notificar("EnderecoErro");
            }
        }

        string _numeroErro;
        public string NumeroErro
        {
            get { return _numeroErro; }
            set
            {
                _numeroErro = value;
                Notificar("NumeroErro");
            }
        }

        string _cepErro;
        public string CepErro
        {
            get { return _cepErro; }
            set
            {
                _cepErro = value;
                Notificar("CepErro");
            }
        }

        string _cidadeErro;
        public string CidadeErro
        {
            get { return _cidadeErro; }
            set
            {
                _cidadeErro = value;
                Notificar("CidadeErro");
            }
        }

        string _bairroErro;
        public string BairroErro
        {
            get { return _bairroErro; }
            set
            {
                _bairroErro = value;
                Notificar("BairroErro");
            }
        }

        /// <summary>
        /// Fills CidadeCollection with cities that have a positive Id; false on any failure.
        /// </summary>
        async Task<bool> BuscaCidades()
        {
            // Only a completed 200 reply is used. Cities with Id 0 or below are dropped, and the
            // collection is appended to, not replaced.
            try
            {
                var Cidades = await App.RestService.GetAsync("Cidade", "", true);
                if (Cidades != null && Cidades.StatusCode == System.Net.HttpStatusCode.OK && Cidades.ResponseStatus == ResponseStatus.Completed)
                {
                    var list = JsonConvert.DeserializeObject<List<Cidade>>(Cidades.Content);
                    CidadeCollection.AddRange(list.Where(x => x.Id > 0));
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // A failed request, unreadable JSON or a null list all end here as false.
                return false;
            }
        }

        ICommand _salvarCommand;
        /// <summary>
        /// Validates, saves the profile (POST the first time, PUT after), marks the member complete
        /// and asks the server to complete the registration.
        /// </summary>
        async Task<bool> ExecuteSalvarCommand()
        {
            // A save made while the saved profile still loads waits for it, so it updates that
            // profile rather than creating another.
            await _carregamento;
            // Messages from an earlier attempt are cleared before validating, so only current
            // failures show.
            LimparMensagens();
            var validator = _validator.Validate(this);
            if (validator.IsValid)
            {
                UserDialogs.Instance.ShowLoading("Enviando...");

                // The request body sends the chosen city as its Id, and the user's Id both as
                // owner and as the one making the change.
                var req = new { UsuarioId = AppConstants.Instance.UsuarioStatic.Id, CidadeId = Cidade.Id, CpfCnpj = Cpf, CreaAdb = CreaAdb, DataNascimento = DataNascimento, SexoId = SexoId, Endereco = Endereco, Bairro = Bairro, Numero = Numero, Cep = Cep, IdUsuarioAlteracao = AppConstants.Instance.UsuarioStatic.Id, NomeImagem = NomeImagem };

                try
                {
                    IRestResponse response;
                    // A saved registration found during loading is updated by PUT on the user's
                    // Id; otherwise a new one is created by POST.
                    if (!_editando)
                        response = await App.RestService.PostAsync("Usuario/Complemento", req, true);
                    else
                        response = await App.RestService.PutAsync($"Usuario/Complemento/{AppConstants.Instance.UsuarioStatic.Id}", req, true);

                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.ResponseStatus == ResponseStatus.Completed)
                    {
                        JsonConvert.DeserializeObject<BaseResponse<OkResponse>>(response.Content);

                        // The registration is marked complete only after the registration itself
                        // was saved.
                        var responseCompletar = await App.RestService.PostAsync($"Usuario/CompletarCadastro/{AppConstants.Instance.UsuarioStatic.Id}", new { IdUsuario = AppConstants.Instance.UsuarioStatic.Id }, true);
                        if (responseCompletar != null && responseCompletar.StatusCode == System.Net.HttpStatusCode.OK && responseCompletar.ResponseStatus == ResponseStatus.Completed)
                        {
                            // The local user row is updated as well, so the completed flag is kept
                            // in the local database as well as in memory.
                            AppConstants.Instance.UsuarioStatic.CadastroCompleto = true;
                            await AppConstants.Instance.Database.AtualizarUsuarioAsync(AppConstants.Instance.UsuarioStatic);
                            UserDialogs.Instance.HideLoading();
                            await UserDialogs.Instance.AlertAsync("Cadastro atualizado com sucesso!", "Cadastro", "Ok");
                            await _navigation.PopAsync();
                            return true;
                        }

                        // A failed completion replaces response, so the error shown below is the
                        // completion's.
                        response = responseCompletar;
                    }

                    // Null means the request never completed, so there is no body to read errors
                    // from.
                    if (response == null)
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync("Encontramos um problema ao efetuar o cadastro, por favor tente novamente mais tarde!", "Erro", "Ok");
                        return false;
                    }

                    // A completed reply with another status is read as a BaseResponse. TrataErros
                    // supplies a generic message when it lists no errors, and the messages are
                    // joined one per line.
                    var retornoErro = JsonConvert.DeserializeObject<BaseResponse<object>>(response.Content);
                    var listRetorno = App.RestService.TrataErros(retornoErro);
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(string.Join("\n ", listRetorno), "Erro", "Ok");
                    return true;
                }
                catch (Exception)
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync("Encontramos um problema ao efetuar o cadastro, por favor tente novamente mais tarde!", "Erro", "Ok");
                    return false;
                }
            }

            // Each failure sets the message of the field named by PropertyName. A field with
            // several failures keeps the last one, and a name with no case here, such as SexoId,
            // shows nothing.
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
                    case "Cpf":
                        CpfErro = falha.ErrorMessage;
                        break;
                    case "CreaAdb":
                        CreaAdbErro = falha.ErrorMessage;
                        break;
                    case "DataNascimento":
                        DataNascimentoErro = falha.ErrorMessage;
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
                }
            }

            return false;
        }

        /// <summary>
        /// Resets all ten field messages to empty.
        /// </summary>
        void LimparMensagens()
        {
            NomeErro = BairroErro = EmailErro = CpfErro = CreaAdbErro = CepErro = DataNascimentoErro = EnderecoErro = NumeroErro = CidadeErro = string.Empty;
        }

        /// <summary>
        /// Loads the saved profile, if any, and switches to update mode.
        /// </summary>
        async Task<bool> VerificarCadstro()
        {
            try
            {
                // A reply other than a completed 200 leaves the form at its defaults and in create
                // mode.
                var Cadastro = await App.RestService.GetAsync($"Usuario/Complemento/{AppConstants.Instance.UsuarioStatic.Id}", "", true);
                if (Cadastro != null && Cadastro.StatusCode == System.Net.HttpStatusCode.OK && Cadastro.ResponseStatus == ResponseStatus.Completed)
                {
                    var _cadastro = JsonConvert.DeserializeObject<BaseResponse<UsuarioComplemento>>(Cadastro.Content).Data;
                    _editando = true;

                    Cpf = _cadastro.CpfCnpj;
                    CreaAdb = _cadastro.CreaAdb;
                    SexoId = _cadastro.Sexo;
                    DataNascimento = _cadastro.DataNascimento;
                    Endereco = _cadastro.Endereco;
                    Numero = _cadastro.Numero;
                    Cep = _cadastro.Cep;
                    Bairro = _cadastro.Bairro;
                    NomeImagem = _cadastro.NomeImagem;
                    // Example: an image name "foto.jpg" gives the server base, without its
                    // trailing slash, plus "/Storage/Profile/foto.jpg". An empty name gives the
                    // local placeholder icon.
                    UrlPhoto = string.IsNullOrEmpty(_cadastro.NomeImagem) ? "ic_person_gray.png" : Constants.GetUrl("Storage/Profile/" + _cadastro.NomeImagem);
                    // Matched by CidadeUf, ignoring case, against the loaded list, which is why
                    // this load waits for the cities. No match leaves Cidade null.
                    Cidade = CidadeCollection.FirstOrDefault(x => x.CidadeUf.ToLower().Equals(_cadastro.Cidade.CidadeUf.ToLower()));

                    // The fields above were set without notifications, so each one is announced
                    // here by name for the view to refresh.
                    foreach (var propriedade in new[] { "Cpf", "CreaAdb", "SexoId", "DataNascimento", "Endereco", "Numero", "Cep", "Bairro", "UrlPhoto", "Cidade" })
                        Notificar(propriedade);
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, such as unreadable JSON, ends the load here with false.
                return false;
            }
        }

        public ICommand SalvarCommand
        {
            get
            {
                // The command is created on first read, and the same instance is returned
                // afterwards.
                return _salvarCommand ?? (_salvarCommand = new Command(async () =>
                {
                    await ExecuteSalvarCommand();
                }));
            }
        }

        ICommand _startCidadesCommand;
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
        /// Opens the city picker modally over the shared CidadeCollection; the picker reports the
        /// choice through Succeeded.
        /// </summary>
        async Task StartCall()
        {
            CidadesPage show = new CidadesPage(CidadeCollection);
            show.Succeeded += HandleSucceeded;
            await _navigation.PushModalAsync(show, true);
        }

        void HandleSucceeded(object sender, EventArgs e)
        {
            // The chosen city arrives as the event sender, not in the event arguments.
            this.Cidade = (Cidade)sender;
            Notificar("Cidade");
        }
    }
}
