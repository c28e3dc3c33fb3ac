/*
 * Shows the gallery items of one category and filters them as the user types. The page keeps its
 * GaleriaViewModel in vm and sets it as the binding context. Each change to the search text
 * rebuilds vm.Items from the view model's full ListGaleriaItem.
 */
using TellaRa.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GaleriaPage : ContentPage
    {
        GaleriaViewModel vm;
        public GaleriaPage(Model.GaleriaCategoria galeriaCategoria)
        {
            InitializeComponent();

            if (galeriaCategoria != null)
            {
                Title = galeriaCategoria.Descricao;
            }

            BindingContext = vm = new GaleriaViewModel(galeriaCategoria, this.Navigation);
        }

        private void ItemSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Both sides are lowercased so matching ignores case; an empty or cleared keyword
                // matches every item.
                var keyword = (ItemSearchBar.Text ?? string.Empty).ToLower();
                // Filtering always starts from the full ListGaleriaItem rather than the current
                // Items, so shortening the keyword brings back items hidden earlier.
                var filterCategory = vm.ListGaleriaItem.Where(c => c.Titulo.ToLower().Contains(keyword) 
                || (c.Referencia != null ? c.Referencia.ToLower().Contains(keyword) : false)).ToList();

                this.vm.Items = new DLToolkit.Forms.Controls.FlowObservableCollection<object>(filterCategory);
            }
            catch (Exception)
            {
            }
        }
    }
}
