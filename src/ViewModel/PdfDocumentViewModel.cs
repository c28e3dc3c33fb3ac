/*
 * Wraps a PDF entity for its viewer. The constructor copies the entity's title into a Shared
 * object and resolves the file path through FileManager. The Share command publishes that Shared
 * object through MessagingCenter with the message "Share".
 */
using TellaRa.Model;
using TellaRa.Util;
using Xamarin.Forms;

namespace TellaRa.ViewModel
{
    public class PdfDocumentViewModel
    {
        public Shared shared { get; set; }
        public Command Share { get; set; }

        private void ShareCommand()
        {
            MessagingCenter.Send(shared, "Share");
        }

        public PdfDocumentViewModel(PdfDocEntity pdfDocEntity)
        {
            shared = new Shared();
            shared.Titulo = pdfDocEntity.Titulo;
            shared.Descricao = pdfDocEntity.Titulo;
            shared.UrlPdf = FileManager.GetFilePathFromRoot(pdfDocEntity.FileName);
            Share = new Command(ShareCommand);
        }
    }
}
