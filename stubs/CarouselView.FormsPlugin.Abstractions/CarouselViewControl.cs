// Stand-in for CarouselView.FormsPlugin (CarouselViewControl): shows the item at Position; a change
// of position scrolls to it and raises Scrolled then PositionSelected.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IEnumerable), typeof(CarouselViewControl), propertyChanged: (b, o, n) => ((CarouselViewControl)b).Show());

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int),
            typeof(CarouselViewControl), 0, BindingMode.TwoWay,
            coerceValue: (b, v) => Clamp((CarouselViewControl)b, (int)v),
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnPositionChanged((int)o, (int)n));

        /// <summary>
        /// These are only kept; nothing here draws indicators or arrows, unlike the plugin.
        /// </summary>
        public static readonly BindableProperty ShowIndicatorsProperty =
            BindableProperty.Create(nameof(ShowIndicators), typeof(bool), typeof(CarouselViewControl), false);

        public static readonly BindableProperty ArrowsTransparencyProperty =
            BindableProperty.Create(nameof(ArrowsTransparency), typeof(float), typeof(CarouselViewControl), 0f);

        public static readonly BindableProperty ArrowsBackgroundColorProperty =
            BindableProperty.Create(nameof(ArrowsBackgroundColor), typeof(Color), typeof(CarouselViewControl), Color.Black);

        public static readonly BindableProperty ArrowsTintColorProperty =
            BindableProperty.Create(nameof(ArrowsTintColor), typeof(Color), typeof(CarouselViewControl), Color.White);

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public event EventHandler<ScrolledEventArgs> Scrolled;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public bool ShowIndicators
        {
            get => (bool)GetValue(ShowIndicatorsProperty);
            set => SetValue(ShowIndicatorsProperty, value);
        }

        public float ArrowsTransparency
        {
            get => (float)GetValue(ArrowsTransparencyProperty);
            set => SetValue(ArrowsTransparencyProperty, value);
        }

        public Color ArrowsBackgroundColor
        {
            get => (Color)GetValue(ArrowsBackgroundColorProperty);
            set => SetValue(ArrowsBackgroundColorProperty, value);
        }

        public Color ArrowsTintColor
        {
            get => (Color)GetValue(ArrowsTintColorProperty);
            set => SetValue(ArrowsTintColorProperty, value);
        }

        private static int Clamp(CarouselViewControl carousel, int position)
        {
            var count = carousel.ItemsSource.GetCount();
            return count == 0 ? position : Math.Max(0, Math.Min(count - 1, position));
        }

        private void Show()
        {
            // Only an item that is itself a View is shown, and any other item gives null Content;
            // the plugin can build a view for any item from its ItemTemplate.
            Content = ItemsSource?.Cast<object>().ElementAtOrDefault(Position) as View;
        }

        private void OnPositionChanged(int oldPosition, int newPosition)
        {
            Show();
            // Raised once per change with NewValue 100, as if the move were done at once; the
            // plugin raises Scrolled repeatedly while the user swipes, with the percent growing.
            Scrolled?.Invoke(this, new ScrolledEventArgs
            {
                NewValue = 100,
                Direction = newPosition > oldPosition ? ScrollDirection.Right : ScrollDirection.Left
            });
            PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = newPosition });
        }
    }

    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    /// <summary>NewValue is the part of the way to the next item scrolled, in percent.</summary>
    public class ScrolledEventArgs : EventArgs
    {
        public double NewValue { get; set; }

        public ScrollDirection Direction { get; set; }
    }

    /// <summary>Right goes towards the last item.</summary>
    public enum ScrollDirection
    {
        Left,
        Right
    }

    public static class IEnumerableExtensions
    {
        public static int GetCount(this IEnumerable source)
        {
            return source?.Cast<object>().Count() ?? 0;
        }
    }
}
