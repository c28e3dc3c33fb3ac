/*
 * Code-behind for a page that loads its compiled XAML layout and binds it to a new view model
 * given the page's navigation.
 */
using TellaRa.Behaviors;
using TellaRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Grid = Xamarin.Forms.Grid;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadastroLojaPage : ContentPage
    {
        public CadastroLojaPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the bindings already loaded from XAML resolve
            // against this view model.
            BindingContext = new CadastroLojaViewModel(Navigation);
        }
    }
}
