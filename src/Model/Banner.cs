/*
 * Carousel banner data. Its TapCommand raises TapClickEventHandler with the banner as sender and
 * does nothing when no handler is set.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace TellaRa.Model
{
    public class Banner
    {
        public string NomeImagem { get; set; }

        public string UrlExterna { get; set; }

        /// <summary>
        /// Segundos que o banner fica visível no carrossel.
        /// </summary>
        public int Intervalo { get; set; }

        public string Url { get; set; }

        public EventHandler TapClickEventHandler { get; set; }

        /// <summary>
        /// A new Command is built on each read.
        /// </summary>
        public ICommand TapCommand => new Command(() => TapClickEventHandler?.Invoke(this, EventArgs.Empty));
    }
}
