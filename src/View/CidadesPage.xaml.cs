/*
 * Shows a list of Cidade items that narrows as the user types; choosing one raises Succeeded and
 * then closes the page with PopModalAsync, so it expects to be shown modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaRa.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CidadesPage : ContentPage
    {
        public event EventHandler Succeeded;
        List<Cidade> _cidades;

        public CidadesPage(List<Cidade> cidades)
        {
            InitializeComponent();
            _cidades = cidades;
            CidadeListView.ItemsSource = _cidades;

        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var texto = CidadeSearchBar.Text ?? string.Empty;
            // Always filters the full list, so deleting characters or clearing the search widens
            // the results again; the match is a case-insensitive substring of CidadeUf.
            CidadeListView.ItemsSource = _cidades.Where(x => x.CidadeUf.ToLower().Contains(texto.ToLower()));
        }

        private void CidadeListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Handlers of Succeeded run before the pop is started.
            OnLoginSucceeded((Cidade)e.SelectedItem, e);
            this.Navigation.PopModalAsync();
        }

        private void OnLoginSucceeded(Cidade c, EventArgs e)
        {
            // The chosen Cidade travels as the sender argument, so handlers must cast sender
            // rather than read the event args.
            if (Succeeded != null) Succeeded(c, e);
        }
    }
}
