/*
 * Page that downloads a PDF, writes it to the app data folder under its FileName and hands the
 * local path to a CustomWebView. The constructor starts the download without waiting for it. The
 * page therefore appears at once and shows a loading dialog until the file is written or the
 * download fails.
 */
using System;
using System.IO;
using System.Net.Http;
using Acr.UserDialogs;
using TellaRa.Model;
using TellaRa.Util;
using TellaRa.ViewModel;
using Xamarin.Forms;

namespace TellaRa.View
{
    /// <summary>
    /// Baixa o PDF do endereço do documento para a pasta do aplicativo e o mostra.
    /// </summary>
    public class PdfDocumentView : ContentPage
    {
        private readonly CustomWebView _pdfView;

        public PdfDocumentView(PdfDocEntity pdfDocEntity)
        {
            Title = pdfDocEntity.Titulo;
            BindingContext = new PdfDocumentViewModel(pdfDocEntity);

            var compartilhar = new ToolbarItem { Text = "Compartilhar", IconImageSource = "ic_action_share.png" };
            // Binds to the Share property of PdfDocumentViewModel, the page's binding context.
            compartilhar.SetBinding(MenuItem.CommandProperty, "Share");
            ToolbarItems.Add(compartilhar);

            _pdfView = new CustomWebView
            {
                IsPdf = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Content = _pdfView;

            Baixar(pdfDocEntity);
        }

        private async void Baixar(PdfDocEntity pdfDocEntity)
        {
            UserDialogs.Instance.ShowLoading("Carregando...");
            try
            {
                var caminho = FileManager.GetFilePathFromRoot(pdfDocEntity.FileName);
                using (var client = new HttpClient())
                {
                    // The whole file is held in memory and then written, replacing any file of the
                    // same name.
                    File.WriteAllBytes(caminho, await client.GetByteArrayAsync(pdfDocEntity.Url));
                }
                _pdfView.Uri = caminho;
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                // Any failure, from the network or the disk, hides the dialog and shows an alert,
                // and the viewer gets no document.
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync("Não foi possível carregar o documento.", "Erro", "Ok");
            }
        }
    }
}
