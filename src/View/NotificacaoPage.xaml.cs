/*
 * Page that shows a title and a message; its properties read and write the Text of two controls
 * declared in XAML, so they work only after InitializeComponent has run.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificacaoPage : ContentPage
    {
        public string Titulo
        {
            set { txtTitulo.Text = value; }
            get { return txtTitulo.Text; }
        }

        /// <summary>
        /// Write-only: it shows or hides this page's navigation bar.
        /// </summary>
        public bool Navegacao { set { NavigationPage.SetHasNavigationBar(this, value); } }

        public string Message
        {
            set { txtMensagem.Text = value; }
            get { return txtMensagem.Text; }
        }

        public NotificacaoPage()
        {
            InitializeComponent();
        }
    }
}
