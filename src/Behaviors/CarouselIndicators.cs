/*
 * Draws a horizontal, centered row of images, one per item of ItemsSource, and marks the item at
 * Position with a different image. All six bindable properties share one change callback,
 * Atualizar, which throws away every child and rebuilds the row from the current values. Setting
 * them in any order therefore leaves a row that matches all of them. Only assigning a property
 * triggers a rebuild, so changes inside the same ItemsSource collection do not refresh the row.
 */
using System.Collections;
using Xamarin.Forms;

namespace TellaRa.Behaviors
{
    /// <summary>
    /// Um indicador por item de ItemsSource; o da Position usa SelectedIndicator e os demais
    /// UnselectedIndicator.
    /// </summary>
    public class CarouselIndicators : StackLayout
    {
        /// <summary>
        /// Enumerated only to count indicators; the items themselves are never read. Null leaves
        /// the row empty.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselIndicators), null, propertyChanged: Atualizar);

        /// <summary>
        /// Zero-based index of the selected indicator. A value outside the item range leaves every
        /// indicator unselected.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselIndicators), 0, propertyChanged: Atualizar);

        /// <summary>
        /// Image source strings, turned into an ImageSource when assigned to each Image.
        /// </summary>
        public static readonly BindableProperty SelectedIndicatorProperty =
            BindableProperty.Create(nameof(SelectedIndicator), typeof(string), typeof(CarouselIndicators), null, propertyChanged: Atualizar);

        public static readonly BindableProperty UnselectedIndicatorProperty =
            BindableProperty.Create(nameof(UnselectedIndicator), typeof(string), typeof(CarouselIndicators), null, propertyChanged: Atualizar);

        /// <summary>
        /// Used as the WidthRequest and HeightRequest of every indicator image.
        /// </summary>
        public static readonly BindableProperty IndicatorWidthProperty =
            BindableProperty.Create(nameof(IndicatorWidth), typeof(double), typeof(CarouselIndicators), 0d, propertyChanged: Atualizar);

        public static readonly BindableProperty IndicatorHeightProperty =
            BindableProperty.Create(nameof(IndicatorHeight), typeof(double), typeof(CarouselIndicators), 0d, propertyChanged: Atualizar);

        public CarouselIndicators()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public string SelectedIndicator
        {
            get { return (string)GetValue(SelectedIndicatorProperty); }
            set { SetValue(SelectedIndicatorProperty, value); }
        }

        public string UnselectedIndicator
        {
            get { return (string)GetValue(UnselectedIndicatorProperty); }
            set { SetValue(UnselectedIndicatorProperty, value); }
        }

        public double IndicatorWidth
        {
            get { return (double)GetValue(IndicatorWidthProperty); }
            set { SetValue(IndicatorWidthProperty, value); }
        }

        public double IndicatorHeight
        {
            get { return (double)GetValue(IndicatorHeightProperty); }
            set { SetValue(IndicatorHeightProperty, value); }
        }

        /// <summary>
        /// Rebuilds from scratch on every call, whichever property changed. It ignores oldValue and
        /// newValue and reads the current property values instead. Example: three items with
        /// Position 1 give unselected, selected, unselected, because posicao is compared before it
        /// is incremented.
        /// </summary>
        static void Atualizar(BindableObject bindable, object oldValue, object newValue)
        {
            var indicadores = (CarouselIndicators)bindable;
            indicadores.Children.Clear();
            if (indicadores.ItemsSource == null)
                return;

            var posicao = 0;
            foreach (var item in indicadores.ItemsSource)
            {
                indicadores.Children.Add(new Image
                {
                    Source = posicao++ == indicadores.Position ? indicadores.SelectedIndicator : indicadores.UnselectedIndicator,
                    WidthRequest = indicadores.IndicatorWidth,
                    HeightRequest = indicadores.IndicatorHeight
                });
            }
        }
    }
}
