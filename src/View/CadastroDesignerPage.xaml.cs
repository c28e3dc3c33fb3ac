/*
 * Lets the user take or pick a profile photo, uploads it, and shows it as a preview. Both button
 * handlers follow the same path: get a MediaFile, post its stream to "Storage/Profile", and on
 * success read the returned image name into the view model and show the local file in the image
 * control. On any upload failure the image name and preview stay unchanged.
 */
using TellaRa.Data;
using TellaRa.Model;
using TellaRa.ViewModel;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using RestSharp;
using System;
using System.IO;
using Xamarin.Forms;

namespace TellaRa.View
{
    public partial class CadastroDesignerPage : ContentPage
    {
        /// <summary>
        /// Assigned at the end of the constructor; the handlers only read it when a button is
        /// clicked, which is after that assignment.
        /// </summary>
        CadastroDesignerViewModel vm;

        public CadastroDesignerPage()
        {
            InitializeComponent();

            takePhoto.Clicked += async (sender, args) =>
            {
                MediaFile file;

                // The photo is taken only when a camera exists and taking photos is supported;
                // otherwise the handler shows an alert and stops.
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("Sem camera", ":( Nenhuma câmera disponível.", "OK");
                    return;
                }

                // Uses the front camera, does not save to the album, and limits the larger side to
                // 2000 pixels.
                file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "FotoPerfil",
                    SaveToAlbum = false,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 2000,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                });

                // A null result means no photo came back, so nothing is uploaded.
                if (file == null)
                    return;

                FileInfo info = new FileInfo(file.Path);

                // This stream serves only the upload and is disposed right after it; the preview
                // opens its own stream.
                var stream = file.GetStream();
                var response = await App.RestService.PostFileAsync("Storage/Profile", stream, info, true);
                stream.Dispose();

                // Success needs all three checks: a response, HTTP 200 and a completed request.
                if(response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.ResponseStatus == ResponseStatus.Completed)
                {
                    var result = JsonConvert.DeserializeObject<BaseResponse<Imagem>>(response.Content);

                    // Stores the server's image name, not the local file path.
                    vm.NomeImagem = result.Data.NomeImagem;

                    // The lambda opens a fresh stream before disposing the MediaFile, so the file
                    // stays open until the preview asks for it.
                    image.Source = ImageSource.FromStream(() =>
                    {
                        Stream imageStream = file.GetStream();
                        file.Dispose();
                        return imageStream;
                    });
                }
                else
                    file.Dispose();
            };

            // Same upload flow as the camera button, but picks an existing photo at medium size.
            pickPhoto.Clicked += async (sender, args) =>
            {
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Fotos não suportadas", ":( Permissão não concedida a fotos.", "OK");
                    return;
                }

                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions { PhotoSize = PhotoSize.Medium });

                if (file == null)
                    return;


                FileInfo info = new FileInfo(file.Path);

                var stream = file.GetStream();
                var response = await App.RestService.PostFileAsync("Storage/Profile", stream, info, true);
                stream.Dispose();

                if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK && response.ResponseStatus == ResponseStatus.Completed)
                {
                    var result = JsonConvert.DeserializeObject<BaseResponse<Imagem>>(response.Content);

                    vm.NomeImagem = result.Data.NomeImagem;

                    image.Source = ImageSource.FromStream(() =>
                    {
                        Stream imageStream = file.GetStream();
                        file.Dispose();
                        return imageStream;
                    });
                }
                else
                    file.Dispose();
            };

            BindingContext = vm = new CadastroDesignerViewModel(Navigation);
        }
    }
}
