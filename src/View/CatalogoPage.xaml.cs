/*
 * Builds the catalog menu in code once the XAML layout has loaded. It creates eight buttons with
 * identical styling, wires each to a click handler, and places them in the gridMenu grid. Six
 * buttons each build a PdfDocEntity from a storage path and push a PdfDocumentView onto the page's
 * navigation stack, falling back to an alert if that fails. The other two push an InAppBrowserCode
 * page for an embedded web viewer instead. InitializeComponent must run first, because gridMenu
 * only exists after the XAML is loaded.
 */
using System;
using TellaRa.Model;
using TellaRa.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CatalogoPage : ContentPage
    {
        /// <summary>
        /// All of the work happens in the constructor, so the buttons and their handlers are
        /// created once and live as long as the page.
        /// </summary>
        public CatalogoPage()
        {
            // Loads the XAML, which creates gridMenu; if this call moved below the Children.Add
            // calls at the end, they would use a null field.
            InitializeComponent();

            // Every button below gets the same block: Fill on both axes so it stretches to its
            // grid cell, white text on the Primary colour, corner radius 15 and a transparent
            // border, so a style change must be repeated eight times.
            var btnArtEstofado2018 = new Button { Text = "Art Estofados" };
            btnArtEstofado2018.VerticalOptions = LayoutOptions.Fill;
            btnArtEstofado2018.HorizontalOptions = LayoutOptions.Fill;
            btnArtEstofado2018.TextColor = Color.White;
            btnArtEstofado2018.BorderColor = Color.Transparent;
            // The resource indexer throws if the application resources have no Primary key, and
            // the cast throws if that entry is not a Color, so either failure stops the page from
            // being constructed.
            btnArtEstofado2018.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnArtEstofado2018.CornerRadius = 15;
            btnArtEstofado2018.BorderWidth = 2;
            // Each click builds a new PdfDocEntity and a new PdfDocumentView, so repeated taps
            // push fresh pages rather than reusing one; Url is whatever Constants.GetUrl returns
            // for the relative storage path, and FileName repeats the bare file name.
            btnArtEstofado2018.Clicked += async (sender, args) => {
                PdfDocEntity doc = new PdfDocEntity {
                    Url = Constants.GetUrl($"Storage/CatalogoARTEstofado2018.pdf"),
                    FileName = $"CatalogoARTEstofado2018.pdf",
                    Titulo = $"ART Estofado 2018"
                };
                if (doc != null)
                {
                    try
                    {
                        // Any exception thrown while building PdfDocumentView or pushing it is
                        // caught and reported in an alert.
                        await this.Navigation.PushAsync(new PdfDocumentView(doc));
                    }
                    catch
                    {
                        // The catch is untyped, so any failure ends here; the exception details
                        // are discarded and the user stays on this page.
                        await DisplayAlert("Erro", "Não foi possível abrir o catálogo.", "Ok");
                    }
                }
            };

            var btnArtMadeira2018 = new Button { Text = "Art Madeira" };
            btnArtMadeira2018.VerticalOptions = LayoutOptions.Fill;
            btnArtMadeira2018.HorizontalOptions = LayoutOptions.Fill;
            btnArtMadeira2018.TextColor = Color.White;
            btnArtMadeira2018.BorderColor = Color.Transparent;
            btnArtMadeira2018.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnArtMadeira2018.CornerRadius = 15;
            btnArtMadeira2018.BorderWidth = 2;
            // Same pattern as the first button, differing only in file name and title; any change
            // to how catalogs open has to be copied into all six PDF handlers.
            btnArtMadeira2018.Clicked += async (sender, args) => {
                PdfDocEntity doc = new PdfDocEntity {
                    Url = Constants.GetUrl($"Storage/CatalogoARTMadeira2018.pdf"),
                    FileName = $"CatalogoARTMadeira2018.pdf",
                    Titulo = $"ART Madeira 2018"
                };
                if (doc != null)
                {
                    try
                    {
                        await this.Navigation.PushAsync(new PdfDocumentView(doc));
                    }
                    catch
                    {
                        await DisplayAlert("Erro", "Não foi possível abrir o catálogo.", "Ok");
                    }
                }
            };

            var btnVivereEstofado2018 = new Button { Text = "Vivere Estofados" };
            btnVivereEstofado2018.VerticalOptions = LayoutOptions.Fill;
            btnVivereEstofado2018.HorizontalOptions = LayoutOptions.Fill;
            btnVivereEstofado2018.TextColor = Color.White;
            btnVivereEstofado2018.BorderColor = Color.Transparent;
            btnVivereEstofado2018.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnVivereEstofado2018.CornerRadius = 15;
            btnVivereEstofado2018.BorderWidth = 2;
            // The button label, the storage file name and the Titulo are three separate strings,
            // so renaming one does not change the others.
            btnVivereEstofado2018.Clicked += async (sender, args) => {
                PdfDocEntity doc = new PdfDocEntity {
                    Url = Constants.GetUrl($"Storage/CatalogoVivereEstofado2018.pdf"),
                    FileName = $"CatalogoVivereEstofado2018.pdf",
                    Titulo = $"Vivere Estofado 2018"
                };
                if (doc != null)
                {
                    try
                    {
                        await this.Navigation.PushAsync(new PdfDocumentView(doc));
                    }
                    catch
                    {
                        await DisplayAlert("Erro", "Não foi possível abrir o catálogo.", "Ok");
                    }
                }
            };

            var btnVivereMadeira2018 = new Button { Text = "Vivere Madeira" };
            btnVivereMadeira2018.VerticalOptions = LayoutOptions.Fill;
            btnVivereMadeira2018.HorizontalOptions = LayoutOptions.Fill;
            btnVivereMadeira2018.TextColor = Color.White;
            btnVivereMadeira2018.BorderColor = Color.Transparent;
            btnVivereMadeira2018.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnVivereMadeira2018.CornerRadius = 15;
            btnVivereMadeira2018.BorderWidth = 2;
            // Same PDF-opening handler as above with its own file name and title.
            btnVivereMadeira2018.Clicked += async (sender, args) => {
                PdfDocEntity doc = new PdfDocEntity {
                    Url = Constants.GetUrl($"Storage/CatalogoVivereMadeira2018.pdf"),
                    FileName = $"CatalogoVivereMadeira2018.pdf",
                    Titulo = $"Vivere Madeira 2018"
                };
                if (doc != null)
                {
                    try
                    {
                        await this.Navigation.PushAsync(new PdfDocumentView(doc));
                    }
                    catch
                    {
                        await DisplayAlert("Erro", "Não foi possível abrir o catálogo.", "Ok");
                    }
                }
            };

            var btnIdeaEstofado2018 = new Button { Text = "Idea Estofados" };
            btnIdeaEstofado2018.VerticalOptions = LayoutOptions.Fill;
            btnIdeaEstofado2018.HorizontalOptions = LayoutOptions.Fill;
            btnIdeaEstofado2018.TextColor = Color.White;
            btnIdeaEstofado2018.BorderColor = Color.Transparent;
            btnIdeaEstofado2018.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnIdeaEstofado2018.CornerRadius = 15;
            btnIdeaEstofado2018.BorderWidth = 2;
            // Titulo here is passed as written, independent of the button's Text, which is what
            // the grid shows.
            btnIdeaEstofado2018.Clicked += async (sender, args) => {
                PdfDocEntity doc = new PdfDocEntity {
                    Url = Constants.GetUrl($"Storage/CatalogoIdeaEstofado2018.pdf"),
                    FileName = $"CatalogoIdeaEstofado2018.pdf",
                    Titulo = $"Ideia Estofado 2018"
                };
                if (doc != null)
                {
                    try
                    {
                        await this.Navigation.PushAsync(new PdfDocumentView(doc));
                    }
                    catch
                    {
                        await DisplayAlert("Erro", "Não foi possível abrir o catálogo.", "Ok");
                    }
                }
            };

            var btnColchoes = new Button { Text = "Colchões" };
            btnColchoes.VerticalOptions = LayoutOptions.Fill;
            btnColchoes.HorizontalOptions = LayoutOptions.Fill;
            btnColchoes.TextColor = Color.White;
            btnColchoes.BorderColor = Color.Transparent;
            btnColchoes.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnColchoes.CornerRadius = 15;
            btnColchoes.BorderWidth = 2;
            // Same handler again; only the file name and title distinguish this catalog.
            btnColchoes.Clicked += async (sender, args) => {
                PdfDocEntity doc = new PdfDocEntity {
                    Url = Constants.GetUrl($"Storage/CatalogoColchoesCyvomex2018.pdf"),
                    FileName = $"CatalogoColchoesCyvomex2018.pdf",
                    Titulo = $"Colchôes Cyvomex 2018"
                };
                if (doc != null)
                {
                    try
                    {
                        await this.Navigation.PushAsync(new PdfDocumentView(doc));
                    }
                    catch
                    {
                        await DisplayAlert("Erro", "Não foi possível abrir o catálogo.", "Ok");
                    }
                }
            };

            var btnHotelaria2018 = new Button { Text = "Hotelaria" };
            btnHotelaria2018.VerticalOptions = LayoutOptions.Fill;
            btnHotelaria2018.HorizontalOptions = LayoutOptions.Fill;
            btnHotelaria2018.TextColor = Color.White;
            btnHotelaria2018.BorderColor = Color.Transparent;
            btnHotelaria2018.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnHotelaria2018.CornerRadius = 15;
            btnHotelaria2018.BorderWidth = 2;
            // Instead of a PDF, this button opens an embedded web viewer page; the link, the page
            // title and a false flag are passed straight to InAppBrowserCode.
            btnHotelaria2018.Clicked += async (sender, args) => {
                // No try/catch wraps this push, so an exception from InAppBrowserCode or PushAsync
                // propagates out of the event handler instead of producing the alert the PDF
                // buttons show.
                await this.Navigation.PushAsync(new InAppBrowserCode("https://e.issuu.com/embed.html#12957578/59622626", "Hotelaria", false));
            };

            var btnHotelariaEn2018 = new Button { Text = "Hotelaria Inglês" };
            btnHotelariaEn2018.VerticalOptions = LayoutOptions.Fill;
            btnHotelariaEn2018.HorizontalOptions = LayoutOptions.Fill;
            btnHotelariaEn2018.TextColor = Color.White;
            btnHotelariaEn2018.BorderColor = Color.Transparent;
            btnHotelariaEn2018.BackgroundColor = (Color)Application.Current.Resources["Primary"];
            btnHotelariaEn2018.CornerRadius = 15;
            btnHotelariaEn2018.BorderWidth = 2;
            btnHotelariaEn2018.Clicked += async (sender, args) => {
                // Same as the previous button with a different link and title, and likewise
                // without the try/catch.
                await this.Navigation.PushAsync(new InAppBrowserCode("https://e.issuu.com/embed.html#12957578/60412314", "Hotelaria Inglês", false));
            };

            // Grid.Children.Add(view, left, top) takes the column first and then the row, so the
            // buttons fill three columns row by row: three on row 0, three on row 1 and two on row
            // 2, leaving column 2 of row 2 empty.
            gridMenu.Children.Add(btnArtEstofado2018,0,0);
            gridMenu.Children.Add(btnArtMadeira2018, 1, 0);
            // btnVivereMadeira2018 goes to column 2 of row 0 and btnVivereEstofado2018 to column 0
            // of row 1, so the on-screen order differs from the order the buttons are created
            // above.
            gridMenu.Children.Add(btnVivereMadeira2018, 2, 0);
            gridMenu.Children.Add(btnVivereEstofado2018, 0, 1);
            gridMenu.Children.Add(btnIdeaEstofado2018, 1, 1);
            gridMenu.Children.Add(btnColchoes, 2, 1);
            // A button that is created but never added here would not appear; each of the eight
            // buttons above is added exactly once, and the two web-viewer buttons take the last
            // row.
            gridMenu.Children.Add(btnHotelaria2018, 0, 2);
            gridMenu.Children.Add(btnHotelariaEn2018, 1, 2);


        }
    }
}
