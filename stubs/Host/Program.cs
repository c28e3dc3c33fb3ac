// The app's start on this machine, as the phone's platform project starts it: the platform
// stand-in, then new App(), SendStart() and the page shown. The back end's address is the first
// argument or the setting TELLARA_API.
using System;
using System.Threading;
using TellaRa;
using TellaRa.Util;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Constants.UrlBase = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("TELLARA_API") ?? Constants.UrlBase;
            Plataforma.Iniciar();
            Plataforma.Executar(() =>
            {
                var app = new App();
                Plataforma.Abrir(app);
                app.SendStart();
            });
            Thread.Sleep(3000);
        }
    }
}
