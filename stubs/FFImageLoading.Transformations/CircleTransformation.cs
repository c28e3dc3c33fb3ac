// Stand-in for the FFImageLoading.Transformations package (not served): the circle crop that the
// app's XAML adds to a CachedImage, with its border settings.
namespace FFImageLoading.Transformations
{
    public class CircleTransformation
    {
        public double BorderSize { get; set; }

        public string BorderHexColor { get; set; }
    }
}
