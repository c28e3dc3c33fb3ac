/*
 * Lets a seller pick a profile photo, either from the front camera or from the gallery, and upload
 * it to the server's "Storage/Profile" endpoint. On a successful upload it stores the returned
 * image name in the view model and shows the photo. Both button handlers run the same steps: check
 * device support, get a media file, post its stream, dispose that stream, then hand the file to
 * the image loader or dispose it at once on failure.
 */
using TellaRa.Data;
using TellaRa.ViewModel;
using Newtonsoft.Json;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadastroVendedorPage : ContentPage
    {
        /// <summary>
        /// Assigned at the end of the constructor; the handlers read it only when a button is
        /// clicked, by which time it is set.
        /// </summary>
        CadastroVendedorViewModel vm;

        public CadastroVendedorPage()
        {
            InitializeComponent();

            takePhoto.Clicked += async (object sender, EventArgs args) =>
            {
                Plugin.Media.Abstractions.MediaFile file;

                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("Sem camera", ":( Nenhuma câmera disponível.", "OK");
                    return;
                }
                file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "FotoPerfil",
                    SaveToAlbum = false,
                    Name = "Photo",
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                    MaxWidthHeight = 2000,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                });

                // A null file means the capture was cancelled, so nothing is uploaded and nothing
                // needs disposing.
                if (file == null)
                {
                    return;
                }

                var fileInfo = new FileInfo(file.Path);
                var stream = file.GetStream();
                var response = await App.RestService.PostFileAsync($"Storage/Profile", stream, fileInfo, true);
                // Only the upload stream is closed here; the file stays open so the image can
                // later read a fresh stream from it.
                stream.Dispose();

                // The photo is accepted only if a response exists, the HTTP status is 200 and the
                // transfer completed; any other outcome disposes the file without changing the
                // view model.
                if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.ResponseStatus == RestSharp.ResponseStatus.Completed)
                {
                    var imagem = JsonConvert.DeserializeObject<BaseResponse<Model.Imagem>>(response.Content).Data;
                    vm.NomeImagem = imagem.NomeImagem;
                    // The factory opens a new stream, disposes the file, and passes the stream to
                    // the image, which reads it afterwards.
                    image.Source = ImageSource.FromStream(() =>
                    {
                        var photoStream = file.GetStream();
                        file.Dispose();
                        return photoStream;
                    });
                }
                else
                    file.Dispose();
            };

            pickPhoto.Clicked += async (object sender, EventArgs args) =>
            {
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Fotos não suportadas", ":( Permissão não concedida a fotos.", "OK");
                    return;
                }
                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions { PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium });

                // As with the camera, a null file means the user backed out of the picker.
                if (file == null)
                {
                    return;
                }

                var fileInfo = new FileInfo(file.Path);
                var stream = file.GetStream();
                var response = await App.RestService.PostFileAsync($"Storage/Profile", stream, fileInfo, true);
                stream.Dispose();

                if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.ResponseStatus == RestSharp.ResponseStatus.Completed)
                {
                    var imagem = JsonConvert.DeserializeObject<BaseResponse<Model.Imagem>>(response.Content).Data;
                    vm.NomeImagem = imagem.NomeImagem;
                    image.Source = ImageSource.FromStream(() =>
                    {
                        var photoStream = file.GetStream();
                        file.Dispose();
                        return photoStream;
                    });
                }
                else
                    file.Dispose();
            };

            // The view model gets the page's Navigation and serves as the binding context.
            BindingContext = vm = new CadastroVendedorViewModel(Navigation);
        }
    }
}
