/*
 * Declares an empty page that has no content of its own.
 */
using Xamarin.Forms;

namespace TellaRa.View
{
    public class YouTubePage : ContentPage
    {
        public YouTubePage()
        {
        }
    }
}
