using Xamarin.Forms;

namespace TellaRa.View
{
    /// <summary>
    /// Placeholder page with no content.
    /// </summary>
    public class YoutobeView : ContentPage
    {
        public YoutobeView()
        {
        }
    }
}
