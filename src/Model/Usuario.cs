/*
 * Local user row keyed by Id. Its Menus and Perfis lists are not stored with it, so they read back
 * empty.
 */
using System.Collections.Generic;
using SQLite;

namespace TellaRa.Model
{
    public class Usuario
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Nome { get; set; }

        public string Email { get; set; }

        public bool CadastroCompleto { get; set; }

        [Ignore]
        public List<Menu> Menus { get; set; } = new List<Menu>();

        [Ignore]
        public List<Perfil> Perfis { get; set; } = new List<Perfil>();
    }
}
