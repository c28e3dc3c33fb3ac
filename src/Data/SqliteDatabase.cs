/*
 * Wraps one sqlite-net async connection over the file at the given path, with four tables. The
 * constructor blocks until every table exists, so the other methods can run right after
 * construction. Saves use InsertOrReplace, so writing a row whose Id is already stored replaces
 * that row instead of failing. A user's Menus and Perfis lists are not columns; menus and profiles
 * go through their own methods and tables.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using TellaRa.Model;

namespace TellaRa.Data
{
    /// <summary>
    /// Banco local: o usuário com seus menus e perfis, e os itens favoritos.
    /// </summary>
    public class SqliteDatabase
    {
        readonly SQLiteAsyncConnection _database;

        public SqliteDatabase(string path)
        {
            _database = new SQLiteAsyncConnection(path);
            Task.WaitAll(
                _database.CreateTableAsync<Usuario>(),
                _database.CreateTableAsync<Menu>(),
                _database.CreateTableAsync<Perfil>(),
                _database.CreateTableAsync<GaleriaItem>());
        }

        #region Usuário

        /// <summary>
        /// Returns the first user whose Email equals the argument, or null when none does.
        /// </summary>
        public Task<Usuario> BuscarUsuarioPorEmail(string email)
        {
            return _database.Table<Usuario>().Where(u => u.Email == email).FirstOrDefaultAsync();
        }

        public Task<int> SalvarUsuarioAsync(Usuario usuario)
        {
            return _database.InsertOrReplaceAsync(usuario);
        }

        /// <summary>
        /// Matches by primary key. Unlike SalvarUsuarioAsync, it inserts nothing when the Id is not
        /// stored.
        /// </summary>
        public Task<int> AtualizarUsuarioAsync(Usuario usuario)
        {
            return _database.UpdateAsync(usuario);
        }

        public Task<int> DeleteUsuarioAsync(Usuario usuario)
        {
            return _database.DeleteAsync(usuario);
        }

        public Task<int> SalvarMenuAsync(Menu menu)
        {
            return _database.InsertOrReplaceAsync(menu);
        }

        public Task<List<Menu>> BuscarMenusAsync()
        {
            return _database.Table<Menu>().ToListAsync();
        }

        public Task<int> SalvarPerfilAsync(Perfil perfil)
        {
            return _database.InsertOrReplaceAsync(perfil);
        }

        public Task<List<Perfil>> BuscarPerfilsAsync()
        {
            return _database.Table<Perfil>().ToListAsync();
        }

        #endregion

        #region Favoritos

        public Task<int> SalvarGaleriaItemAsync(GaleriaItem item)
        {
            return _database.InsertOrReplaceAsync(item);
        }

        public Task<int> DeleteGaleriaItemAsync(GaleriaItem item)
        {
            return _database.DeleteAsync(item);
        }

        public Task<List<GaleriaItem>> BuscarGaleriaItemsAsync()
        {
            return _database.Table<GaleriaItem>().ToListAsync();
        }

        public Task<GaleriaItem> BuscarGaleriaItemPorIdAsync(int id)
        {
            // Looks up by the Id primary key; a missing item gives null.
            return _database.FindAsync<GaleriaItem>(id);
        }

        #endregion

        /// <summary>
        /// Apaga todos os dados locais.
        /// </summary>
        public void ApagarDatabase()
        {
            // Blocks until all four tables are emptied; the tables themselves stay.
            Task.WaitAll(
                _database.DeleteAllAsync<Usuario>(),
                _database.DeleteAllAsync<Menu>(),
                _database.DeleteAllAsync<Perfil>(),
                _database.DeleteAllAsync<GaleriaItem>());
        }
    }
}
