using Xamarin.Forms;

namespace TellaRa.View
{
    /// <summary>
    /// Mostrada na abertura quando há sessão salva e não há conexão.
    /// </summary>
    public class ConexaoPage : ContentPage
    {
        public ConexaoPage()
        {
            Title = "Sem conexão";
            Content = new Label
            {
                Text = "Sem conexão com a internet. Verifique sua conexão e abra o aplicativo novamente.",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = 26
            };
        }
    }
}
