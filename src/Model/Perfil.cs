/*
 * Profile row stored by SqliteDatabase, keyed by Id and holding its TipoPerfilEnum kind.
 */
using SQLite;

namespace TellaRa.Model
{
    public class Perfil
    {
        [PrimaryKey]
        public int Id { get; set; }

        public TipoPerfilEnum TipoPerfil { get; set; }
    }
}
