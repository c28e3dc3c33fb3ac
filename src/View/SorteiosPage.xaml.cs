/*
 * Lists draws: the page hands its Navigation to the view model, and a tapped row is deselected and
 * then opens a detail page for that Sorteio.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SorteiosPage : ContentPage
    {
        public ListView ListView;

        public SorteiosPage()
        {
            InitializeComponent();

            BindingContext = new ViewModel.SorteioViewModel(Navigation);                
        }

        async void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            // don't do anything if we just de-selected the row.
            if (e.Item == null) return;
            // The cast assumes every row's item is a Model.Sorteio, so any other item type bound
            // to the list would throw here.
            Model.Sorteio item = ((Model.Sorteio)e.Item);
            await Navigation.PushAsync(new SorteioDetalhePage(item));
        }
    }
}
