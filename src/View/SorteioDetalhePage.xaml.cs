/*
 * Builds the detail page for one Sorteio by binding it to a new SorteioDetalheViewModel, loading
 * the XAML, then sizing the image by device type.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TellaRa.Model;
using TellaRa.ViewModel;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SorteioDetalhePage : ContentPage, IDisposable
    {
        public SorteioDetalhePage(Sorteio sorteio)
        {
            BindingContext = new SorteioDetalheViewModel(sorteio) { };
            InitializeComponent();
            // This must follow InitializeComponent, which creates CachedImage. Other idioms keep
            // the XAML height.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    CachedImage.HeightRequest = 250;
                    break;
                case TargetIdiom.Tablet:
                    CachedImage.HeightRequest = 450;
                    break;
            }
        }

        public void Dispose()
        {
            // This only suppresses finalization and frees nothing.
            GC.SuppressFinalize(this);
        }
    }
}
