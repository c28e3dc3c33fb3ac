// Stand-in for the DLToolkit.Forms.Controls.FlowListView package (not served): a ListView that
// FlowItemsSource fills, one row per item made from FlowColumnTemplate, and whose tapped item runs
// FlowItemTappedCommand with that item.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).ItemsSource = (IEnumerable)n);

        public static readonly BindableProperty FlowItemTappedCommandProperty =
            BindableProperty.Create(nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView));

        /// <summary>
        /// Nothing reads FlowColumnMinWidth, so each row holds a single item. The real package
        /// instead fits as many columns per row as this minimum width allows.
        /// </summary>
        public static readonly BindableProperty FlowColumnMinWidthProperty =
            BindableProperty.Create(nameof(FlowColumnMinWidth), typeof(double), typeof(FlowListView), 50d);

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).ItemTemplate =
                    new DataTemplate(() => new ViewCell { View = (View)((DataTemplate)n).CreateContent() }));

        public static void Init()
        {
        }

        public FlowListView()
        {
            ItemTapped += (s, e) =>
            {
                if (FlowItemTappedCommand != null && FlowItemTappedCommand.CanExecute(e.Item))
                    FlowItemTappedCommand.Execute(e.Item);
            };
        }

        public IEnumerable FlowItemsSource
        {
            get { return (IEnumerable)GetValue(FlowItemsSourceProperty); }
            set { SetValue(FlowItemsSourceProperty, value); }
        }

        public ICommand FlowItemTappedCommand
        {
            get { return (ICommand)GetValue(FlowItemTappedCommandProperty); }
            set { SetValue(FlowItemTappedCommandProperty, value); }
        }

        public double FlowColumnMinWidth
        {
            get { return (double)GetValue(FlowColumnMinWidthProperty); }
            set { SetValue(FlowColumnMinWidthProperty, value); }
        }

        public DataTemplate FlowColumnTemplate
        {
            get { return (DataTemplate)GetValue(FlowColumnTemplateProperty); }
            set { SetValue(FlowColumnTemplateProperty, value); }
        }
    }

    public class FlowObservableCollection<T> : ObservableCollection<T>
    {
        public FlowObservableCollection(IEnumerable<T> itens) : base(itens)
        {
        }
    }
}
