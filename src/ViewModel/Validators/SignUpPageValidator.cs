/*
 * Sign-up form rules. Nome, Password and PerfilId must be filled, and Email and ConfirmPassword
 * each stop at their first failing check.
 */
using FluentValidation;

namespace TellaRa.ViewModel.Validators
{
    public class SignUpPageValidator : AbstractValidator<SignUpPageViewModel>
    {
        public SignUpPageValidator()
        {
            RuleFor(x => x.Nome).NotEmpty().WithMessage("Informe o nome.");
            RuleFor(x => x.Email).Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage("Informe o e-mail.")
                .EmailAddress().WithMessage("E-mail inválido.");
            RuleFor(x => x.Password).NotEmpty().WithMessage("Informe a senha.");
            // Example: with Password "abc", an empty confirmation gives only "Confirme a senha.",
            // while "abd" gives "As senhas não conferem.".
            RuleFor(x => x.ConfirmPassword).Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage("Confirme a senha.")
                .Equal(x => x.Password).WithMessage("As senhas não conferem.");
            RuleFor(x => x.PerfilId).NotEmpty().WithMessage("Selecione o perfil.");
        }
    }
}
