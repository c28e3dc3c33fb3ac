/*
 * Gallery category card data. TapCommandGaleria raises TapClickEventHandler with the category as
 * sender and does nothing when no handler is set.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace TellaRa.Model
{
    public class GaleriaCategoria
    {
        public int Id { get; set; }

        public string Titulo { get; set; }

        public string Descricao { get; set; }

        public string ImgCapa { get; set; }

        public string Url { get; set; }

        public EventHandler TapClickEventHandler { get; set; }

        public ICommand TapCommandGaleria => new Command(() => TapClickEventHandler?.Invoke(this, EventArgs.Empty));
    }
}
