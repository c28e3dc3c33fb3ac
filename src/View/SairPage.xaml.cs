/*
 * Page that binds its XAML to a new SairViewModel built with the page's own navigation object.
 */
using TellaRa.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SairPage : ContentPage
    {
        public SairPage()
        {
            InitializeComponent();

            // Each page instance gets its own view model.
            this.BindingContext = new SairViewModel(this.Navigation);
        }
    }
}
