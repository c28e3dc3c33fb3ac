/*
 * Builds the login page from its compiled XAML, then binds it to a view model that receives the
 * page's Navigation.
 */
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage
    {
        public LoginPage()
        {
            InitializeComponent();
            BindingContext = new ViewModel.LoginPageViewModel(Navigation);
        }
    }
}
