/*
 * Wraps Content with a pinch recognizer that scales it and a pan recognizer that moves it. When
 * each gesture begins it stores the starting scale or translation, and later updates are applied
 * relative to that value.
 */
using System;
using Xamarin.Forms;

namespace TellaRa.Extensions
{
    /// <summary>
    /// Deixa o conteúdo ser ampliado com pinça e arrastado.
    /// </summary>
    public class PanContainer : ContentView
    {
        double _escalaInicial = 1;
        double _xInicial;
        double _yInicial;

        public PanContainer()
        {
            var pinca = new PinchGestureRecognizer();
            pinca.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinca);

            var arrasto = new PanGestureRecognizer();
            arrasto.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(arrasto);
        }

        /// <summary>
        /// Each Running update adds the update's scale change times the scale at gesture start, and
        /// the result never goes below 1. Example: started at 2, an update of 1.1 gives 2 + 0.1 × 2
        /// = 2.2.
        /// </summary>
        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
                _escalaInicial = Content.Scale;
            else if (e.Status == GestureStatus.Running)
                Content.Scale = Math.Max(1, Content.Scale + (e.Scale - 1) * _escalaInicial);
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Started)
            {
                _xInicial = Content.TranslationX;
                _yInicial = Content.TranslationY;
            }
            else if (e.StatusType == GestureStatus.Running)
            {
                // TotalX and TotalY count from the gesture start, so they are added to the
                // starting translation, not the current one.
                Content.TranslationX = _xInicial + e.TotalX;
                Content.TranslationY = _yInicial + e.TotalY;
            }
        }
    }
}
