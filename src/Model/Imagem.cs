/*
 * Data object holding only the name of an image.
 */
namespace TellaRa.Model
{
    public class Imagem
    {
        public string NomeImagem { get; set; }
    }
}
