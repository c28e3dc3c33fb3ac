/*
 * Describes a PDF for PdfDocumentView: its download address, local file name and page title.
 */
namespace TellaRa.Model
{
    public class PdfDocEntity
    {
        public string Url { get; set; }

        public string FileName { get; set; }

        public string Titulo { get; set; }
    }
}
