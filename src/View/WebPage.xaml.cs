/*
 * Loads the given URL into a WebView through the implicit string-to-source conversion and uses the
 * given title as the page title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        public WebPage(string url, string titulo)
        {
            InitializeComponent();
            o_webview.Source = url;
            Title = titulo;
        }
    }
}
