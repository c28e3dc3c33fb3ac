/*
 * City with a combined name, ordered by comparing Id alone.
 */
using System;

namespace TellaRa.Model
{
    public class Cidade : IComparable<Cidade>
    {
        public int Id { get; set; }

        public string CidadeUf { get; set; }

        public int CompareTo(Cidade other)
        {
            return Id.CompareTo(other.Id);
        }
    }
}
