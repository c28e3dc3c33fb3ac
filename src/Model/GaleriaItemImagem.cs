/*
 * One image of a gallery item. TapCommand raises TapClickEventHandler with the image as sender, or
 * does nothing without a handler.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace TellaRa.Model
{
    public class GaleriaItemImagem
    {
        public string Imagem { get; set; }

        public int Ordem { get; set; }

        public string Url { get; set; }

        public EventHandler TapClickEventHandler { get; set; }

        public ICommand TapCommand => new Command(() => TapClickEventHandler?.Invoke(this, EventArgs.Empty));
    }
}
