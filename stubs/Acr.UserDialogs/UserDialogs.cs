// Stand-in for the Acr.UserDialogs package (not served): the phone's loading indicator and alerts.
// It prints what it is asked to show and answers each alert at once, as if Ok were pressed.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public void ShowLoading(string title = null)
        {
            Console.WriteLine($"[Carregando] {title}");
        }

        public void HideLoading()
        {
            Console.WriteLine("[Carregado]");
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Console.WriteLine($"[Alerta] {title}: {message}");
            return Task.CompletedTask;
        }
    }
}
