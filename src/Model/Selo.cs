/*
 * Seal shown for a gallery item. PoupUpSelo shows its Url image, Titulo and Descricao, and
 * TapCommandSelo raises TapClickEventHandler with the seal as sender.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace TellaRa.Model
{
    public class Selo
    {
        public string Titulo { get; set; }

        public string Descricao { get; set; }

        public string Imagem { get; set; }

        public string Url { get; set; }

        public EventHandler TapClickEventHandler { get; set; }

        public ICommand TapCommandSelo => new Command(() => TapClickEventHandler?.Invoke(this, EventArgs.Empty));
    }
}
