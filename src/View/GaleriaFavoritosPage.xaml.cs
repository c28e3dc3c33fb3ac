/*
 * Filters the view model's items as the search text changes, matching each keystroke against the
 * full list and swapping in a new displayed collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaRa.Model;
using TellaRa.ViewModel;
using DLToolkit.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GaleriaFavoritosPage : ContentPage
    {
        GaleriaFavoritoViewModel _vm;
        public GaleriaFavoritosPage()
        {
            InitializeComponent();
            Title = "Favoritos";
            // Kept in _vm so the search handler can read the full list and replace Items.
            BindingContext = _vm = new GaleriaFavoritoViewModel(Navigation);
        }

        private void ItemSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Text is null when the search box is cleared, which matches every item again.
                string keyword = (ItemSearchBar.Text ?? string.Empty).ToLower();
                // Case-insensitive match on Titulo, or on Referencia when set; typing "ab" keeps
                // "Cabo".
                List<GaleriaItem> list_GaleriaItem_filter = _vm.ListGaleriaItem.Where(c => c.Titulo.ToLower().Contains(keyword) || (c.Referencia != null && c.Referencia.ToLower().Contains( keyword))).ToList();
                // ListGaleriaItem is left untouched, so clearing the text restores every item.
                _vm.Items = new FlowObservableCollection<object>(list_GaleriaItem_filter);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
