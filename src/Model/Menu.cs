/*
 * Menu row stored locally by SqliteDatabase, keyed and described only by Id.
 */
using SQLite;

namespace TellaRa.Model
{
    public class Menu
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
