/*
 * Shows the settings list from ConfiguracaoViewModel and opens the page for a tapped entry.
 */
using TellaRa.Model;
using TellaRa.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguracaoPage : ContentPage
    {
        public ConfiguracaoPage()
        {
            InitializeComponent();

            BindingContext = new ConfiguracaoViewModel(Navigation);
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Without a connection the tap does nothing, and the selection is not cleared.
            if (!App.RestService.TemConexao())
            {
                return;
            }

            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(null);

            Config item = (Config)e.Item;

            // item.TargetType must derive from Page and have a public parameterless constructor,
            // or this line throws; ConfigNotificationPage hides the loading dialog shown above.
            Page page = (Page)Activator.CreateInstance(item.TargetType);
            page.Title = item.Titulo;

            Navigation.PushAsync(page);

            ((ListView)sender).SelectedItem = null;
        }
    }
}
