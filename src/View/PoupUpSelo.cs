/*
 * Popup page built from a Selo, showing its Url image at a height of 100, then its title and
 * description, in a framed stack.
 */
using TellaRa.Model;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace TellaRa.View
{
    /// <summary>
    /// Popup com a imagem, o título e a descrição de um selo; um toque o fecha.
    /// </summary>
    public class PoupUpSelo : PopupPage
    {
        public PoupUpSelo(Selo selo)
        {
            var toque = new TapGestureRecognizer();
            toque.Tapped += async (s, e) => await Navigation.PopPopupAsync();

            Content = new Frame
            {
                Margin = 26,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    Children =
                    {
                        new Image { Source = selo.Url, HeightRequest = 100 },
                        new Label { Text = selo.Titulo, Style = (Style)Application.Current.Resources["TituloCard"] },
                        new Label { Text = selo.Descricao, Style = (Style)Application.Current.Resources["LargLabelStyle"] }
                    }
                }
            };
            // The tap recognizer is on the frame, so a tap anywhere on it closes the popup.
            Content.GestureRecognizers.Add(toque);
        }
    }
}
