/*
 * Copies one Sorteio into read-only properties for its detail view; every value is read once in
 * the constructor, so later changes to that Sorteio do not appear here.
 */
using TellaRa.Model;
using TellaRa.Util;

namespace TellaRa.ViewModel
{
    public class SorteioDetalheViewModel : NotificationBase
    {
        public SorteioDetalheViewModel(Sorteio sorteio)
        {
            UrlImagemDetalheSorteio = Constants.GetUrl("Storage/" + sorteio.NomeImagem);
            TituloSorteio = sorteio.Titulo;
            DescricaoSorteio = sorteio.Descricao;
            DescricaoDetalheSorteio = sorteio.DescricaoDetalhe;
            DescricaoResultadoSorteio = sorteio.DescricaoResultado;
        }

        public string UrlImagemDetalheSorteio { get; }

        public string TituloSorteio { get; }

        public string DescricaoSorteio { get; }

        public string DescricaoDetalheSorteio { get; }

        public string DescricaoResultadoSorteio { get; }
    }
}
