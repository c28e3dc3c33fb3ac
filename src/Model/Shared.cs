using System.Collections.Generic;
using Xamarin.Forms;

namespace TellaRa.Model
{
    /// <summary>
    /// Conteúdo enviado à plataforma pela mensagem "Share".
    /// </summary>
    public class Shared
    {
        public string Titulo { get; set; }

        public string Descricao { get; set; }

        public string UrlPdf { get; set; }

        public List<ImageSource> Imagens { get; set; } = new List<ImageSource>();
    }
}
