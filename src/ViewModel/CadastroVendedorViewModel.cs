/*
 * Backs a seller registration form that holds personal data plus a store CNPJ, a company name and
 * a profile photo name. Construction starts a background load of the city list followed by the
 * user's saved profile. A save waits for that load before validating, so the choice between POST
 * and PUT reflects whether a profile exists. A valid save sends the profile, then asks the server
 * to complete the registration, and only then flags the cached user, stores it locally and leaves
 * the page. Errors reach the view through per-field properties or alerts.
 */
using TellaRa.Util;
using TellaRa.View;
using TellaRa.ViewModel.Validators;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using TellaRa.Model;
using Xamarin.Forms;
using Xfx;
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
    public class CadastroVendedorViewModel : NotificationBase
    {
        private readonly IValidator<CadastroVendedorViewModel> _validator;
        /// <summary>
        /// Pushes the city picker modally, and pops this page once the profile save and the
        /// registration completion have both succeeded.
        /// </summary>
        private readonly INavigation _navigation;
        /// <summary>
        /// Set to true only when VerificarCadstro has parsed an OK profile response; while true, a
        /// save uses PUT on the user's path instead of POST.
        /// </summary>
        bool _editando = false;
        /// <summary>
        /// The city list and then the saved profile, loading in the background.
        /// </summary>
        Task _carregamento;

        public CadastroVendedorViewModel(INavigation navigation)
        {
            _navigation = navigation;

            // Name and e-mail are copied from the cached logged-in user; the save request does not
            // include them.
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

            _validator = new CadastroVendedorValidation();
            // Today's date stands in until a loaded profile supplies the saved birth date.
            DataNascimento = DateTime.Now;
            // Runs in the background without awaiting; a save waits for it. HideLoading closes a
            // loading dialog this constructor does not open.
            _carregamento = Task.Run(async () => {
                await cidades;
                await VerificarCadstro();
                UserDialogs.Instance.HideLoading();
            });
        }

        /// <summary>
        /// The input properties below have no change notification of their own. VerificarCadstro
        /// calls Notificar after setting each one, and the view writes them back through binding.
        /// </summary>
        public string Nome { get; set; }

        public string Email { get; set; }

        public string Cpf { get; set; }

        /// <summary>
        /// Zero until a profile loads. It is then taken from the profile's Sexo, and the save sends
        /// it unchanged.
        /// </summary>
        public int SexoId{ get; set; }

        public DateTime DataNascimento { get; set; }

        public string Endereco { get; set; }

        public string Numero { get; set; }

        public string Cep { get; set; }

        public string Bairro { get; set; }

        /// <summary>
        /// Assigned from the loaded profile or by HandleSucceeded after a pick. Its Id is read into
        /// the request when the form is valid.
        /// </summary>
        public Cidade Cidade { get; set; }

        /// <summary>
        /// Receives only cities with a positive Id from BuscaCidades, and is the list handed to the
        /// picker page.
        /// </summary>
        public List<Cidade> CidadeCollection { get; set; }

        public string Telefone { get; set; }

        /// <summary>
        /// Validated under the names CnpjLoja and RazaoSocialLoja, whose failures fill CnpjLojaErro
        /// and RazaoSocialLojaErro.
        /// </summary>
        public string CnpjLoja { get; set; } 
        public string RazaoSocialLoja { get; set; }
        /// <summary>
        /// Image source for the profile photo, set in VerificarCadstro: a local placeholder name
        /// when the profile has no image, otherwise a server URL.
        /// </summary>
        public string UrlPhoto { get; set; }
        /// <summary>
        /// Sent on save: the loaded profile's photo, or the one uploaded since.
        /// </summary>
        public string NomeImagem { get; set; }


        /// <summary>
        /// Each error property stores its text and notifies the view under its own name, so a
        /// single assignment updates the message shown beside the field.
        /// </summary>
        string _razaoSocialLojaErro;
        public string RazaoSocialLojaErro
        {
            get
            {
                return _razaoSocialLojaErro;
            }
            set
            {
                _razaoSocialLojaErro = value;
                Notificar("RazaoSocialLojaErro");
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

        string _cpfErro;
        public string CpfErro
        {
            get
            {
                return _cpfErro;
            }
            set
            {
                _cpfErro = value;
                Notificar("CpfErro");
            }
        }

        string _sexoErro;
        public string SexoErro
        {
            get
            {
                return _sexoErro;
            }
            set
            {
                _sexoErro = value;
                Notificar("SexoErro");
            }
        }

        string _dataNAscimentoErro;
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

        string _cnjpLojaErro;
        public string CnpjLojaErro
        {
            get
            {
                return _cnjpLojaErro;
            }
            set
            {
                _cnjpLojaErro = value;
                Notificar("CnpjLojaErro");
            }
        }


        /// <summary>
        /// Returns true only for a non-null, HTTP 200, completed response whose cities were
        /// appended. Any other status, a null response or an exception, such as a body that
        /// deserializes to null, returns false. Calling it again would append duplicates.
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
            catch (Exception)
            {
                return false;
            }
        }
        ICommand _salvarCommand;
        /// <summary>
        /// Returns false on failed validation, on a missing response or on an exception. It returns
        /// true whenever a response arrived, including one whose errors were only shown. The
        /// loading dialog opened below is hidden on every path before the alert.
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
                
                // The request carries Cpf as CpfCnpj, the same user Id as both UsuarioId and
                // IdUsuarioAlteracao, and NomeImagem, the photo name loaded with the profile.
                var req = new { UsuarioId = AppConstants.Instance.UsuarioStatic.Id, CidadeId = Cidade.Id, CpfCnpj = Cpf, DataNascimento = DataNascimento, SexoId = SexoId, Endereco = Endereco, Bairro = Bairro, Numero = Numero, Cep = Cep, CnpjLoja = CnpjLoja, Telefone = Telefone, IdUsuarioAlteracao = AppConstants.Instance.UsuarioStatic.Id, RazaoSocialLoja= RazaoSocialLoja, NomeImagem= NomeImagem };

                try
                {
                    IRestResponse response;
                    // POST creates the profile on a first registration; PUT on the user's path
                    // replaces the one that VerificarCadstro found.
                    if (!_editando)
                        response = await App.RestService.PostAsync("Usuario/Complemento", req, true);
                    else
                        response = await App.RestService.PutAsync($"Usuario/Complemento/{AppConstants.Instance.UsuarioStatic.Id}", req, true);

                    // HTTP 200 with a completed transport is the only outcome treated as a saved
                    // profile.
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && (response.ResponseStatus == ResponseStatus.Completed))
                    {
                        var okReturn = JsonConvert.DeserializeObject<BaseResponse<OkResponse>>(response.Content);

                        IRestResponse responseCompletar;
                        // Registration completion is requested only after the profile itself has
                        // been saved.
                        responseCompletar = await App.RestService.PostAsync($"Usuario/CompletarCadastro/{AppConstants.Instance.UsuarioStatic.Id}", new { IdUsuario = AppConstants.Instance.UsuarioStatic.Id }, true);
                        if (responseCompletar != null && responseCompletar.StatusCode == System.Net.HttpStatusCode.OK && (responseCompletar.ResponseStatus == ResponseStatus.Completed))
                        {
                            // The local flag is saved only once the server has completed the
                            // registration.
                            AppConstants.Instance.UsuarioStatic.CadastroCompleto = true;
                            Usuario UsuarioSelecionado = AppConstants.Instance.UsuarioStatic;
                            // The same cached user instance, now flagged complete, is written to
                            // the local database.
                            await AppConstants.Instance.Database.AtualizarUsuarioAsync(UsuarioSelecionado);
                            UserDialogs.Instance.HideLoading();
                            await UserDialogs.Instance.AlertAsync("Cadastro atualizado com sucesso!", "Cadastro", "Ok");
                            // Reached only on full success; the error paths leave the form open
                            // for another attempt.
                            await _navigation.PopAsync();
                        }
                        else
                        {
                            // Hides the loading dialog and alerts before returning.
                            if (responseCompletar == null)
                            {
                                UserDialogs.Instance.HideLoading();
                                await UserDialogs.Instance.AlertAsync("Encontramos um problema ao efetuar o cadastro, por favor tente novamente mais tarde!", "Erro", "Ok");
                                return false;
                            }

                            // TrataErros turns the parsed error body into messages, which are
                            // joined with a newline followed by a space; for example, "X" and "Y"
                            // display as "X", a line break, then " Y".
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

                        // A failed profile save shows the server's messages the same way and skips
                        // the completion request.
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
                    // Exceptions from either request, from JSON parsing, from the database write
                    // or from navigation all end here with a generic alert.
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync("Encontramos um problema ao efetuar o cadastro, por favor tente novamente mais tarde!", "Erro", "Ok");
                    return false;
                }
            }
            else {
                // Routes each failure by PropertyName to its error property. The last failure for
                // a property wins, and names without a case, such as Telefone or SexoId, leave
                // nothing on screen.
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
                        case "CnpjLoja":
                            CnpjLojaErro = falha.ErrorMessage;
                            break;
                        case "RazaoSocialLoja":
                            RazaoSocialLojaErro = falha.ErrorMessage;
                            break;
                        default:
                            break;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Called before every validation so that only current failures stay visible. Each chained
        /// setter raises its own notification.
        /// </summary>
        void LimparMensagens()
        {
            CnpjLojaErro = NomeErro = BairroErro = EmailErro = CpfErro = CepErro = DataNascimentoErro = EnderecoErro = NumeroErro = CidadeErro = RazaoSocialLojaErro = string.Empty;
        }
        /// <summary>
        /// Returns true whenever no exception occurs, including when the server has no profile and
        /// the form stays blank. _editando is set before the fields, so once an OK body parses, a
        /// later save updates instead of creating.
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
                        var _cadastro = JsonConvert.DeserializeObject<BaseResponse<UsuarioComplemento>>(Cadastro.Content);
                        _editando = true;

                        Bairro = _cadastro.Data.Bairro;
                        Notificar("Bairro");

                        Cpf = _cadastro.Data.CpfCnpj;
                        Notificar("Cpf");

                        Cep = _cadastro.Data.Cep;
                        Notificar("Cep");

                        DataNascimento = _cadastro.Data.DataNascimento;
                        Notificar("DataNascimento");

                        Endereco = _cadastro.Data.Endereco;
                        Notificar("Endereco");

                        Numero = _cadastro.Data.Numero;
                        Notificar("Numero");

                        // SexoId is taken from the GetHashCode result of the profile's Sexo and
                        // sent back unchanged on save.
                        SexoId = _cadastro.Data.Sexo.GetHashCode();
                        Notificar("SexoId");

                        Telefone = _cadastro.Data.Telefone;
                        Notificar("Telefone");

                        CnpjLoja = _cadastro.Data.CnpjLoja;
                        Notificar("CnpjLoja");

                        RazaoSocialLoja = _cadastro.Data.RazaoSocialLoja;
                        Notificar("RazaoSocialLoja");

                        // The stored name is kept as it is, so a save sends the same photo name
                        // back to the server.
                        NomeImagem = _cadastro.Data.NomeImagem;
                        // Null and empty names both count as no photo. A name such as "a.jpg" is
                        // turned into Constants.GetUrl("Storage/Profile/a.jpg").
                        if (_cadastro.Data.NomeImagem == null || _cadastro.Data.NomeImagem.Equals(string.Empty))
                        {
                            UrlPhoto = "ic_person_gray.png";
                        }
                        else
                        {
                            UrlPhoto = Constants.GetUrl("Storage/Profile/" + _cadastro.Data.NomeImagem);
                        }
                        Notificar("UrlPhoto");

                        // A city/state text match among positive-Id cities. With no match, Cidade
                        // stays unset, to be picked again. The profile's own city object is the
                        // one assigned.
                        var Cidade = CidadeCollection.Where(x => x.CidadeUf.ToLower().Equals(_cadastro.Data.Cidade.CidadeUf.ToLower()) && x.Id > 0 ).OrderBy(x=>x).FirstOrDefault();
                        if (Cidade?.Id > 0)
                            this.Cidade = _cadastro.Data.Cidade;
                        Notificar("Cidade");


                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a null Data, Sexo or Cidade in the body, returns false
                // to a caller that ignores it.
                return false;
            }
        }

        /// <summary>
        /// Built lazily on first read and cached. The command awaits the save but drops its Boolean
        /// result.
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
        /// Lazily created and cached, like SalvarCommand; each run opens a fresh picker page.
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
        /// Every call creates a new picker over the shared CidadeCollection and subscribes
        /// HandleSucceeded to the new page's Succeeded event.
        /// </summary>
        async Task StartCall()
        {
            CidadesPage show = new CidadesPage(CidadeCollection);
            show.Succeeded += HandleSucceeded;
            await _navigation.PushModalAsync(show , true);
        }
        /// <summary>
        /// The chosen city arrives as sender and is cast directly, so a sender of another type
        /// throws. Notificar is needed because the Cidade property does not notify by itself.
        /// </summary>
        void HandleSucceeded(object sender, EventArgs e)
        {
            this.Cidade = (Cidade)sender;
            Notificar("Cidade");
        }
    }
}
