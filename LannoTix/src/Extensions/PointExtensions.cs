/*
 * Converts Xamarin.Forms coordinates into SkiaSharp pixel coordinates for an SKCanvasView or
 * SKGLView. Each method divides the canvas's pixel CanvasSize by the view's Forms size to get a
 * scale factor. ToSkiaPoint scales X and Y by separate factors, while the other methods use only
 * the horizontal one.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace LannoTix.Extensions
{
    public static class PointExtensions
    {
        public static SKPoint ToSkiaPoint(this Point formsPoint, View canvas)
        {
            float width = (canvas is SKCanvasView) ? (canvas as SKCanvasView).CanvasSize.Width : (canvas as SKGLView).CanvasSize.Width;
            // For example, a CanvasSize.Width of 1080 over a Width of 360 gives a factor of 3, so
            // Forms X 100 maps to pixel 300.
            float scalingFactorX = width / (float)canvas.Width;
            float height = (canvas is SKCanvasView) ? (canvas as SKCanvasView).CanvasSize.Height : (canvas as SKGLView).CanvasSize.Height;
            // The vertical factor is computed on its own, so a non-uniform stretch is kept.
            float scalingFactorY = height / (float)canvas.Height;

            return new SKPoint(scalingFactorX * (float)formsPoint.X,
                               scalingFactorY * (float)formsPoint.Y);
        }

        /// <summary>
        /// Only the width ratio is used, whatever direction the value measures.
        /// </summary>
        public static double ToSkiaCoordinate(this double point, View canvas)
        {
            float width = (canvas is SKCanvasView) ? (canvas as SKCanvasView).CanvasSize.Width : (canvas as SKGLView).CanvasSize.Width;
            float scalingFactorX = width / (float)canvas.Width;

            return scalingFactorX * point;
        }

        public static int ToSkiaCoordinate(this int point, View canvas)
        {
            float width = (canvas is SKCanvasView) ? (canvas as SKCanvasView).CanvasSize.Width : (canvas as SKGLView).CanvasSize.Width;
            float scalingFactorX = width / (float)canvas.Width;

            // The scaled result is truncated to an int after multiplying, so 1.5 scales 3 to 4
            // and 0.75 scales 4 to 3.
            return (int)(scalingFactorX * point);
        }

        /// <summary>
        /// Returns the same horizontal factor that the other methods multiply by, for callers that
        /// scale values themselves.
        /// </summary>
        public static float ScalingFactor(this View canvas)
        {
            float width = (canvas is SKCanvasView) ? (canvas as SKCanvasView).CanvasSize.Width : (canvas as SKGLView).CanvasSize.Width;
            float scalingFactorX = width / (float)canvas.Width;

            return scalingFactorX;
        }
    }
}
