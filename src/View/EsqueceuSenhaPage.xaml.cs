using TellaRa.ViewModel;
using Xamarin.Forms.Xaml;

namespace TellaRa.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EsqueceuSenhaPage
    {
        private readonly EsqueceuSenhaViewModel _vm;

        public EsqueceuSenhaPage()
        {
            InitializeComponent();
            BindingContext = _vm = new EsqueceuSenhaViewModel(Navigation);
        }

        /// <summary>
        /// Ao sair da página o view model libera o serviço que criou.
        /// </summary>
        protected override void OnDisappearing()
        {
            _vm.Dispose();
            base.OnDisappearing();
        }
    }
}
