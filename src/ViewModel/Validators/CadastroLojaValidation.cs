/*
 * The same rule shape as the designer form, with Cnpj in place of Cpf and no CreaAdb rule. Every
 * failing field reports its own message.
 */
using FluentValidation;

namespace TellaRa.ViewModel.Validators
{
    public class CadastroLojaValidation : AbstractValidator<CadastroLojaViewModel>
    {
        public CadastroLojaValidation()
        {
            RuleFor(x => x.Nome).NotEmpty().WithMessage("Informe o nome.");
            RuleFor(x => x.Email).NotEmpty().WithMessage("Informe o e-mail.");
            RuleFor(x => x.Cnpj).NotEmpty().WithMessage("Informe o CNPJ.");
            RuleFor(x => x.DataNascimento).NotEmpty().WithMessage("Informe a data de nascimento.");
            RuleFor(x => x.Cep).NotEmpty().WithMessage("Informe o CEP.");
            RuleFor(x => x.Endereco).NotEmpty().WithMessage("Informe o endereço.");
            RuleFor(x => x.Numero).NotEmpty().WithMessage("Informe o número.");
            RuleFor(x => x.Bairro).NotEmpty().WithMessage("Informe o bairro.");
            // NotNull accepts any selected city object, since FluentValidation's NotEmpty on a
            // reference type would only add a check for default values.
            RuleFor(x => x.Cidade).NotNull().WithMessage("Selecione a cidade.");
        }
    }
}
