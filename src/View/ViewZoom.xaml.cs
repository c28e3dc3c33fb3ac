/*
 * Shows one stored image full-page, using the given title as the page title.
 */
using TellaRa.Model;
using TellaRa.Util;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewZoom : ContentPage
    {
        public ViewZoom(string imagem, string titulo)
        {
            InitializeComponent();
            Title = titulo;
            // new Uri throws if the text built by GetUrl is not an absolute URI.
            imagemCach.Source = new Uri(Constants.GetUrl("Storage/" + imagem));
        }
    }
}
