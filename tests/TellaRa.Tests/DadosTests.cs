/*
 * Tests BaseRestService on its own. TrataErros passes the server's error messages through, and a
 * null response becomes the generic processing message. Under SemConexao, TemConexao reports false
 * and GetAsync returns null instead of throwing.
 */
using System.Collections.Generic;
using TellaRa.Data;
using Xunit;

namespace TellaRa.Tests
{
    public class DadosTests
    {
        [Fact]
        public void ServicoJuntaAsMensagensDeErroEDevolveNullSemConexao()
        {
            // Reads Ambiente.Servidor and discards the value, so whatever its getter sets up is in
            // place before the service is built.
            _ = Ambiente.Servidor;
            var servico = new BaseRestService();

            Assert.Equal(new[] { "E-mail já cadastrado." }, servico.TrataErros(new BaseResponse<object> { Errors = new List<string> { "E-mail já cadastrado." } }));
            Assert.Equal(new[] { "Erro ao processar a requisição." }, servico.TrataErros(null));

            Ambiente.ComServidor(Ambiente.SemConexao, () =>
            {
                Assert.False(servico.TemConexao());
                Assert.Null(servico.GetAsync("Cidade", "").Result);
            });
        }
    }
}
