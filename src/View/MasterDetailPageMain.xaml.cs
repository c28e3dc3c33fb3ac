/*
 * Shell page whose side menu is bound to MasterDetailPageMainMasterViewModel. Choosing an entry
 * replaces the detail page with a fresh page of that entry's type.
 */
using System;
using TellaRa.Model;
using TellaRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPageMain : MasterDetailPage
    {
        public MasterDetailPageMain()
        {
            InitializeComponent();
            ListViewMenu.BindingContext = new MasterDetailPageMainMasterViewModel();
        }

        /// <summary>
        /// Abre uma nova página do item escolhido como detalhe e fecha o menu.
        /// </summary>
        private void ListViewMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is MasterDetailPageMainMenuItem item))
                return;

            // TargetType must be a Page type with a public parameterless constructor, or this line
            // throws.
            var page = (Page)Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;

            Detail = new NavigationPage(page);
            IsPresented = false;

            // Clearing the selection lets the same item be chosen again. The event this raises
            // carries null and returns at the type check.
            ListViewMenu.SelectedItem = null;
        }
    }
}
