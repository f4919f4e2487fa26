/*
 * A square gauge drawn from three stacked children of one grid: a grey full ellipse as the track,
 * a primary-coloured arc path over it, and a centred percentage label. Draw sizes the grid to
 * TachometerHeight and rebuilds the arc geometry and the label text; it runs once in the
 * constructor and again whenever Percentage or TachometerHeight changes. PercentageTextSize
 * reaches the label only through a binding and does not trigger a redraw.
 */
using System;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Mobile.Forms.Core.Views.UserControls
{
    /// <summary>
    /// A round gauge: an arc filled clockwise to Percentage (0 to 100), the percentage in its middle.
    /// </summary>
    public class TachometerView : ContentView
    {
        /// <summary>
        /// Shared by the track and the arc, and used to inset the arc's radius.
        /// </summary>
        private const double StrokeWidth = 4;

        public static readonly BindableProperty PercentageProperty = BindableProperty.Create(nameof(Percentage), typeof(int), typeof(TachometerView), 0,
            propertyChanged: (b, o, n) => ((TachometerView)b).Draw());
        public static readonly BindableProperty PercentageTextSizeProperty = BindableProperty.Create(nameof(PercentageTextSize), typeof(double), typeof(TachometerView), 14d);
        public static readonly BindableProperty TachometerHeightProperty = BindableProperty.Create(nameof(TachometerHeight), typeof(double), typeof(TachometerView), 60d,
            propertyChanged: (b, o, n) => ((TachometerView)b).Draw());

        private readonly Grid _grid = new Grid();
        private readonly Path _arc = new Path { Stroke = new SolidColorBrush(MaterialColorEnum.Primary.EnumToColor()), StrokeThickness = StrokeWidth };
        private readonly Label _label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public TachometerView()
        {
            _label.SetBinding(Label.FontSizeProperty, new Binding(nameof(PercentageTextSize), source: this));
            _grid.Children.Add(new Ellipse { Stroke = new SolidColorBrush(MaterialColorEnum.Grey300.EnumToColor()), StrokeThickness = StrokeWidth });
            _grid.Children.Add(_arc);
            _grid.Children.Add(_label);
            Content = _grid;
            Draw();
        }

        public int Percentage
        {
            get => (int)GetValue(PercentageProperty);
            set => SetValue(PercentageProperty, value);
        }

        public double PercentageTextSize
        {
            get => (double)GetValue(PercentageTextSizeProperty);
            set => SetValue(PercentageTextSizeProperty, value);
        }

        public double TachometerHeight
        {
            get => (double)GetValue(TachometerHeightProperty);
            set => SetValue(TachometerHeightProperty, value);
        }

        private void Draw()
        {
            var size = TachometerHeight;
            // Width and height both equal TachometerHeight, so the gauge is square.
            _grid.WidthRequest = _grid.HeightRequest = size;
            var center = size / 2;
            // Inset by half the stroke so the arc's stroke stays inside the square: size 60 gives
            // center 30 and radius 28.
            var radius = center - StrokeWidth / 2;
            // A full turn has no distinct end point: 100 % stops just short of it.
            var angle = Math.Max(0, Math.Min(Percentage, 99.9)) * Math.PI / 50;
            // The angle runs clockwise from the top with y growing downwards: 25 % gives angle π/2
            // and, at size 60, end (58, 30).
            var end = new Point(center + radius * Math.Sin(angle), center - radius * Math.Cos(angle));
            _arc.Data = new PathGeometry
            {
                Figures =
                {
                    new PathFigure
                    {
                        // The arc starts at the top of the circle; the large-arc flag is set past
                        // half a turn (angle above π), so 75 % draws the long way round.
                        StartPoint = new Point(center, center - radius),
                        Segments = { new ArcSegment(end, new Size(radius, radius), 0, SweepDirection.Clockwise, angle > Math.PI) }
                    }
                }
            };
            // The label shows Percentage as set, not the clamped value, so 120 reads 120 % while
            // the arc stops just short of a full turn.
            _label.Text = $"{Percentage} %";
        }
    }
}
