using System;

namespace TellaRa.Util
{
    /// <summary>
    /// Estado da sessão e endereço do servidor.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Endereço do servidor: uma configuração, que a plataforma aponta para outro servidor.
        /// </summary>
        public static string UrlBase { get; set; } = "https://api.furniture-store.example/api/";

        public static string Token { get; set; }

        public static bool IsLogin { get; set; }

        public static bool PrimeiroAcesso { get; set; }

        /// <summary>
        /// Verdadeiro até a página inicial perguntar uma vez se o cadastro deve ser completado.
        /// </summary>
        public static bool EstaAbrindoOApp { get; set; } = true;

        public static string GetUrl(string path)
        {
            return UrlBase.TrimEnd('/') + "/" + path;
        }
    }
}
