/*
 * View model for the registration form. On sign-up it clears old errors, validates its own
 * properties with SignUpPageValidator and, if valid, posts the form to the "Usuario" endpoint. A
 * successful reply shows a confirmation, records that a registration exists and opens the login
 * page. A failed reply shows the server's error messages, or a generic message when there is no
 * response or an exception is thrown. Validation failures are sent to per-field error properties
 * that raise change notifications for the bound view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using TellaRa.Data;
using TellaRa.Model;
using TellaRa.Model.Response;
using TellaRa.Util;
using TellaRa.View;
using TellaRa.ViewModel.Validators;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Forms;

namespace TellaRa.ViewModel
{
	public class SignUpPageViewModel : NotificationBase
	{
		public INavigation Navigation { get; set; }
		private readonly IValidator<SignUpPageViewModel> _validator;

		public SignUpPageViewModel(INavigation navigation)
		{
			_validator = new SignUpPageValidator();
			Navigation = navigation;
			// The first two entries are enum names; the third is a display label with a slash,
			// which ExecuteSignUpCommand converts before sending.
			Perfil = new List<string>
			{
				TipoPerfilEnum.Vendedor.ToString(),
				TipoPerfilEnum.Lojista.ToString(),
				"Arquiteto/Designer"
			};
			// The default profile matches the first list entry.
			PerfilId = "Vendedor";
		}
		public string Nome { get; set; }
		public string Email { get; set; }
		public string Password { get; set; }
		public string ConfirmPassword { get; set; }
		public string PerfilId { get; set; }
		public List<string> Perfil { get; set; }

		private string _perfilErro;
		/// <summary>
		/// Each error setter raises a notification, so the view's error label updates as soon as a
		/// message is set or cleared. The other four error properties work the same way.
		/// </summary>
		public string PerfilErro
		{
			get
			{
				return _perfilErro;
			}
			set
			{
				_perfilErro = value;
				Notificar("PerfilErro");
			}
		}
		private string _confirmPasswordErro;
		public string ConfirmPasswordErro
		{
			get
			{
				return _confirmPasswordErro;
			}
			set
			{
				_confirmPasswordErro = value;
				Notificar("ConfirmPasswordErro");
			}
		}
		private string _passwordErro;
		public string PasswordErro
		{
			get
			{
				return _passwordErro;
			}
			set
			{
				_passwordErro = value;
				Notificar("PasswordErro");
			}
		}
		private string _emailErro;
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
		private string _nomeErro;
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
		private ICommand _signUpCommand;
		public ICommand SignUpCommand => _signUpCommand ?? (_signUpCommand =
			new Command(async () => await ExecuteSignUpCommand()));

		protected async Task ExecuteSignUpCommand()
		{
			// Clears messages from an earlier attempt, so fields that now pass show no stale
			// error.
			LimparCampos();
			ValidationResult validationResult = _validator.Validate(this);
			if (validationResult.IsValid)
			{
				UserDialogs.Instance.ShowLoading("Carregando...");
				// Example: picking "Arquiteto/Designer" overwrites PerfilId with
				// "ArquitetoDesigner" before the payload is built.
				if (PerfilId.Equals("Arquiteto/Designer"))
				{
					PerfilId = "ArquitetoDesigner";
				}

				// Anonymous object whose property names become the keys of the posted body.
				var sugnUpJson =
					new { Nome, Email, Password, ConfirmPassword, PerfilId };

				try
				{
					IRestResponse response = await App.RestService.PostAsync($"Usuario", sugnUpJson, true);

					// Success needs a non-null response, HTTP 200 and a completed transport
					// status; anything else falls to the error branch.
					if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.ResponseStatus == ResponseStatus.Completed)
					{
						JsonConvert.DeserializeObject<BaseResponse<OkResponse>>(response.Content);
						UserDialogs.Instance.HideLoading();
						await UserDialogs.Instance.AlertAsync("Cadastro efetuado com sucesso, verifique seu e-mail para ativa-lo!", "Cadastro", "Ok");
						// Saved only after the user dismisses the success alert; the sign-out
						// routine resets this flag to false.
						await Util.Armazenamento.Instance.SaveApplicationProperty("temCadastro", true);
						await Navigation.PushAsync(new LoginPage());
					}
					else
					{

						if (response != null)
						{
							// Error bodies are parsed as a generic BaseResponse, and TrataErros
							// turns them into messages shown one per line.
							BaseResponse<object> content = JsonConvert.DeserializeObject<BaseResponse<object>>(response.Content);

							List<string> listaErros = App.RestService.TrataErros(content);
							
							UserDialogs.Instance.HideLoading();
							string stringErro = string.Join("\n ", listaErros);

							await UserDialogs.Instance.AlertAsync(stringErro, "Erro", "Ok");
						}
						else
						{
							UserDialogs.Instance.HideLoading();
							await UserDialogs.Instance.AlertAsync("Encontramos um problema ao efetuar o cadastro, por favor tente novamente mais tarde!", "Erro", "Ok");
						}

					}
				}
				catch (Exception)
				{
					// Hides the loading dialog so it is not left on screen after a network or
					// parsing exception.
					UserDialogs.Instance.HideLoading();
					await UserDialogs.Instance.AlertAsync("Encontramos um problema ao efetuar o cadastro, por favor tente novamente mais tarde!", "Erro", "Ok");
				}

			}
			else
			{
				// Routes each failure to its field's error property. Names not listed are ignored,
				// and if a field has several failures the last one wins, because each setter
				// overwrites the previous message.
				foreach (ValidationFailure validationFailure in validationResult.Errors)
				{
					switch (validationFailure.PropertyName)
					{
						case "Nome":
							{
								NomeErro = validationFailure.ErrorMessage;
							}
							break;
						case "Email":
							{
								EmailErro = validationFailure.ErrorMessage;
							}
							break;
						case "Password":
							{
								PasswordErro = validationFailure.ErrorMessage;
							}
							break;
						case "ConfirmPassword":
							{
								ConfirmPasswordErro = validationFailure.ErrorMessage;
							}
							break;
						case "PerfilId":
							{
								PerfilErro = validationFailure.ErrorMessage;
							}
							break;
					}
				}
				UserDialogs.Instance.HideLoading();
			}
		}
		private void LimparCampos()
		{
			// The chained assignment sets all five messages to empty, and each setter raises its
			// own notification.
			PasswordErro = PerfilErro = EmailErro = NomeErro = ConfirmPasswordErro = string.Empty;
		}

		private ICommand _cancelLoginCommand;
		public ICommand CancelLoginCommand => _cancelLoginCommand ?? (_cancelLoginCommand =
			new Command(async () => await ExecuteCancelLoginCommand()));

		protected async Task ExecuteCancelLoginCommand()
		{
			// Returns to the previous page on the navigation stack.
			await Navigation.PopAsync();
		}

		private ICommand _loginCommand;
		public ICommand LoginCommand => _loginCommand ?? (_loginCommand =
			new Command(async () => await ExecuteLoginCommand()));

		protected async Task ExecuteLoginCommand()
		{
			// Pushes a new login page on top of the stack rather than popping back.
			await Navigation.PushAsync(new LoginPage());
		}
	}
}
