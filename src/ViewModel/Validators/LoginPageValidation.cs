/*
 * Login form rules. Email stops at its first failure, either empty or badly formed, while Senha
 * only has to be non-empty and has no format rule.
 */
using FluentValidation;

namespace TellaRa.ViewModel.Validators
{
    public class LoginPageValidation : AbstractValidator<LoginPageViewModel>
    {
        public LoginPageValidation()
        {
            RuleFor(x => x.Email).Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage("Informe o e-mail.")
                .EmailAddress().WithMessage("E-mail inválido.");
            RuleFor(x => x.Senha).NotEmpty().WithMessage("Informe a senha.");
        }
    }
}
