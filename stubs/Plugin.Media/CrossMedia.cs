// Stand-in for the Plugin.Media package (not served): the phone's camera and gallery. Both hand
// back the picture file that the setting MEDIA_FOTO names; with none set there is no camera and a
// pick is cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        static string Foto => Environment.GetEnvironmentVariable("MEDIA_FOTO");

        public bool IsCameraAvailable => File.Exists(Foto);

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            Console.WriteLine($"[Câmera] {options.Directory}/{options.Name}");
            // No picture is taken: size, compression and album options are ignored and the
            // MEDIA_FOTO file, or null, comes back.
            return PickPhotoAsync(null);
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            return Task.FromResult(File.Exists(Foto) ? new MediaFile(Foto) : null);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Medium,
        Custom,
        MaxWidthHeight
    }

    public enum CameraDevice
    {
        Front
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions : PickMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; }
        public int CustomPhotoSize { get; set; }
        public int MaxWidthHeight { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }
}
