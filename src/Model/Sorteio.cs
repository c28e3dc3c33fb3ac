/*
 * Draw data: a title, three descriptions, an image name and the draw's date and time.
 */
using System;

namespace TellaRa.Model
{
    public class Sorteio
    {
        public string Titulo { get; set; }

        public string Descricao { get; set; }

        public string DescricaoDetalhe { get; set; }

        public string DescricaoResultado { get; set; }

        public string NomeImagem { get; set; }

        public DateTime DataSorteio { get; set; }
    }
}
