/*
 * View model for the sign-out screen. Its command clears the stored token, name and email, sets
 * the registration flag to false and marks the app as logged out. It then erases and closes the
 * local SQLite database and swaps the root page for a login page. CommandExcluirConta runs the
 * same routine.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using TellaRa.Util;
using TellaRa.View;
using Xamarin.Forms;

namespace TellaRa.ViewModel
{
    public class SairViewModel : NotificationBase
    {
        private Command _commandSair;
        private Command _commandExcluirConta;
        public SairViewModel(INavigation navigation)
        {
            Navigation = navigation;
        }
        public INavigation Navigation { get; set; }
        /// <summary>
        /// Built lazily on first read and cached, so every binding gets the same Command instance.
        /// </summary>
        public Command CommandSair => _commandSair ?? (_commandSair = new Command(async () => await ExecuteSairCommand()));

        private static async Task ExecuteSairCommand()
        {
            await Util.Armazenamento.Instance.SaveApplicationProperty("token", "");
            await Util.Armazenamento.Instance.SaveApplicationProperty("nome", "");
            await Util.Armazenamento.Instance.SaveApplicationProperty("email", "");
            await Util.Armazenamento.Instance.SaveApplicationProperty("temCadastro", false);
            Constants.IsLogin = false;
            AppConstants.Instance.Database.ApagarDatabase();
            AppConstants.FexarConexaoSqlite();
            // Replacing MainPage instead of pushing drops the whole back stack, so Back cannot
            // return to signed-in pages.
            Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new LoginPage());
        }
        public Command CommandExcluirConta => _commandExcluirConta ?? (_commandExcluirConta = new Command(async () => await ExecuteSairCommand()));
    }
}
