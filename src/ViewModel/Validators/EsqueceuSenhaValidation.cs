/*
 * Requires one e-mail in a valid format. With CascadeMode.Stop, an empty value reports only
 * "Informe o e-mail.", not the format error as well.
 */
using FluentValidation;

namespace TellaRa.ViewModel.Validators
{
    public class EsqueceuSenhaValidation : AbstractValidator<EsqueceuSenhaViewModel>
    {
        public EsqueceuSenhaValidation()
        {
            RuleFor(x => x.Email).Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage("Informe o e-mail.")
                .EmailAddress().WithMessage("E-mail inválido.");
        }
    }
}
