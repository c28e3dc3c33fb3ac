/*
 * Extra registration data of a user, as returned by the Usuario/Complemento request.
 * CadastroDesignerViewModel copies it field by field and sends Sexo back as SexoId and Cidade as
 * its Id.
 */
using System;

namespace TellaRa.Model
{
    public class UsuarioComplemento
    {
        public string CpfCnpj { get; set; }

        public string CreaAdb { get; set; }

        public DateTime DataNascimento { get; set; }

        public int Sexo { get; set; }

        public string Endereco { get; set; }

        public string Numero { get; set; }

        public string Cep { get; set; }

        public string Bairro { get; set; }

        public Cidade Cidade { get; set; }

        public string Telefone { get; set; }

        public string CnpjLoja { get; set; }

        public string RazaoSocialLoja { get; set; }

        public string NomeImagem { get; set; }
    }
}
