/*
 * A Frame whose corner radius is derived from a shape type: 0 for Box, half the smaller side for
 * Circle, ShapeRadius for RoundedRectangle. Color and StrokeColor are copied into the Frame's
 * BackgroundColor and BorderColor whenever they change. UpdateCorners runs when ShapeType or
 * ShapeRadius changes and after every size allocation, because the circle's radius depends on the
 * current width and height.
 */
using System;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views.CustomRenderers
{
    public enum ShapeType
    {
        Box,
        Circle,
        RoundedRectangle
    }

    /// <summary>
    /// A filled shape (square box, circle or rounded rectangle) that can hold a view.
    /// </summary>
    public class LocalShapeView : Frame
    {
        public static readonly BindableProperty ShapeTypeProperty = BindableProperty.Create(nameof(ShapeType), typeof(ShapeType), typeof(LocalShapeView), ShapeType.Box,
            propertyChanged: (b, o, n) => ((LocalShapeView)b).UpdateCorners());
        /// <summary>
        /// Only changes reach BackgroundColor: while Color stays at its default no callback runs,
        /// so a BackgroundColor set or bound directly stays in effect until Color is set.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(LocalShapeView), Color.Default,
            propertyChanged: (b, o, n) => ((LocalShapeView)b).BackgroundColor = (Color)n);
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(LocalShapeView), Color.Default,
            propertyChanged: (b, o, n) => ((LocalShapeView)b).BorderColor = (Color)n);
        public static readonly BindableProperty ShapeRadiusProperty = BindableProperty.Create(nameof(ShapeRadius), typeof(float), typeof(LocalShapeView), 0f,
            propertyChanged: (b, o, n) => ((LocalShapeView)b).UpdateCorners());

        public LocalShapeView()
        {
            // Zero padding lets the content fill the shape instead of sitting inside the Frame's
            // default padding.
            Padding = 0;
            // No shadow, so only the fill and the border are drawn.
            HasShadow = false;
        }

        public ShapeType ShapeType
        {
            get => (ShapeType)GetValue(ShapeTypeProperty);
            set => SetValue(ShapeTypeProperty, value);
        }

        /// <summary>
        /// The fill.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color StrokeColor
        {
            get => (Color)GetValue(StrokeColorProperty);
            set => SetValue(StrokeColorProperty, value);
        }

        /// <summary>
        /// The corner radius of a rounded rectangle.
        /// </summary>
        public float ShapeRadius
        {
            get => (float)GetValue(ShapeRadiusProperty);
            set => SetValue(ShapeRadiusProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateCorners();
        }

        private void UpdateCorners()
        {
            switch (ShapeType)
            {
                case ShapeType.Circle:
                    // Half the smaller side makes a square a circle and a longer box a capsule;
                    // e.g. 80 by 60 gives 30. Before layout Width and Height are -1, so Max keeps
                    // the radius at 0.
                    CornerRadius = (float)Math.Max(0, Math.Min(Width, Height) / 2);
                    break;
                case ShapeType.RoundedRectangle:
                    // ShapeRadius is used as given, with no clamping to the current size.
                    CornerRadius = ShapeRadius;
                    break;
                default:
                    CornerRadius = 0;
                    break;
            }
        }
    }
}
