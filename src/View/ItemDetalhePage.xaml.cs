/*
 * Shows one gallery item's details, titled from the item, hiding each link control whose URL is
 * null or blank and the diferenciais section when ListSelos is empty, then binding a view model
 * built from the item and page navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TellaRa.Model;
using System;
using TellaRa.ViewModel;
using TellaRa.Behaviors;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using SuaveControls.DynamicStackLayout;
using FFImageLoading.Cache;

namespace TellaRa.View
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ItemDetalhePage : ContentPage, IDisposable
	{
		public ItemDetalhePage (GaleriaItem galeriaItem)
		{
			InitializeComponent ();
			Title = galeriaItem.Titulo;

			// Whitespace-only URLs count as blank; the null test short-circuits before Trim is
			// called.
			if (galeriaItem.UrlFichaTecnica == null || galeriaItem.UrlFichaTecnica.Trim().Equals("")) {
				FichaTecnica.IsVisible = false;
			}

			if (galeriaItem.UrlManualMontagem == null || galeriaItem.UrlManualMontagem.Trim().Equals("")) {
				Manual.IsVisible = false;
			}

			if (galeriaItem.UrlWarehouseSketchup == null || galeriaItem.UrlWarehouseSketchup.Trim().Equals("")) {
				WarehouseSketchup.IsVisible = false;
			}

			if (galeriaItem.ListSelos.Count == 0) {
				diferenciais.IsVisible = false;
			}

			BindingContext = new ItemDetalheViewModel (galeriaItem, Navigation);
		}
		public void Dispose()
		{
			// Only suppresses finalization; nothing is released.
			GC.SuppressFinalize(this);
		}
	}
}
