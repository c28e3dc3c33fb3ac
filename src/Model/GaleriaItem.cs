/*
 * Gallery product that SqliteDatabase stores as a favorite, keyed by Id.
 */
using System.Collections.Generic;
using SQLite;

namespace TellaRa.Model
{
    public class GaleriaItem
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Titulo { get; set; }

        public string Descricao { get; set; }

        public string Referencia { get; set; }

        public bool Lancamento { get; set; }

        public string Url { get; set; }

        public string UrlFichaTecnica { get; set; }

        public string UrlManualMontagem { get; set; }

        public string UrlWarehouseSketchup { get; set; }

        /// <summary>
        /// The image and seal lists are not stored in SQLite, so items read back from the database
        /// carry the empty lists from these initializers.
        /// </summary>
        [Ignore]
        public List<GaleriaItemImagem> ListGaleriaItemImagems { get; set; } = new List<GaleriaItemImagem>();

        [Ignore]
        public List<Selo> ListSelos { get; set; } = new List<Selo>();
    }
}
