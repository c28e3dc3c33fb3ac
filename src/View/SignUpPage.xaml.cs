/*
 * Sign-up page whose binding context is a SignUpPageViewModel given this page's navigation.
 */
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage
    {
        public SignUpPage()
        {
            InitializeComponent();
            BindingContext = new ViewModel.SignUpPageViewModel(Navigation);
        }
    }
}
