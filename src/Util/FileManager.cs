using System;
using System.IO;

namespace TellaRa.Util
{
    public static class FileManager
    {
        /// <summary>
        /// Caminho do arquivo na pasta de dados do aplicativo.
        /// </summary>
        public static string GetFilePathFromRoot(string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fileName);
        }
    }
}
