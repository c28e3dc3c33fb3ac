// Stand-in for the FFImageLoading.Forms package (not served): an Image with the caching and
// downsampling properties that the app's XAML sets; the platform's image loading does the rest.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Disk
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public FFImageLoading.Cache.CacheType CacheType { get; set; }

        public TimeSpan CacheDuration { get; set; }

        public bool DownsampleToViewSize { get; set; }

        public double DownsampleHeight { get; set; }

        public bool DownsampleUseDipUnits { get; set; }

        public ImageSource LoadingPlaceholder { get; set; }

        public int RetryCount { get; set; }

        public int RetryDelay { get; set; }

        public List<object> Transformations { get; } = new List<object>();
    }
}
