using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Mobile.Forms.Core.Views.Utils
{
    public static class AnimationHelper
    {
        /// <summary>
        /// A short press (shrink and back) on the tapped element; nothing for a sender that is not one.
        /// </summary>
        public static async Task TapButtonAnimation(this object sender)
        {
            if (sender is VisualElement element)
            {
                await element.ScaleTo(0.9, 50, Easing.CubicOut);
                await element.ScaleTo(1, 50, Easing.CubicIn);
            }
        }

        /// <summary>
        /// Draws the eye to a view: it grows a little and comes back.
        /// </summary>
        public static async Task FocusAnimation(View view)
        {
            await view.ScaleTo(1.1, 150, Easing.CubicOut);
            await view.ScaleTo(1, 150, Easing.CubicIn);
        }

        /// <summary>
        /// Moves the view left and right by distance, back in place after duration ms.
        /// </summary>
        public static async Task Shake(View view, int distance, int duration)
        {
            var step = (uint)(duration / 4);
            await view.TranslateTo(-distance, 0, step);
            await view.TranslateTo(distance, 0, step * 2);
            await view.TranslateTo(0, 0, step);
        }

        /// <summary>
        /// Hides the views, then fades them in one after the other.
        /// </summary>
        public static async Task DominoIn(IEnumerable<View> views, int duration = 150)
        {
            foreach (var view in views)
                view.Opacity = 0;
            foreach (var view in views)
                await view.FadeTo(1, (uint)duration);
        }

        /// <summary>
        /// Passes the colours from one to the other to the callback, over 250 ms.
        /// </summary>
        public static Task ColorTo(VisualElement self, Color from, Color to, Action<Color> callback)
        {
            var done = new TaskCompletionSource<bool>();
            self.Animate(nameof(ColorTo),
                t => Color.FromRgba(from.R + t * (to.R - from.R), from.G + t * (to.G - from.G), from.B + t * (to.B - from.B), from.A + t * (to.A - from.A)),
                callback, finished: (c, cancelled) => done.SetResult(cancelled));
            return done.Task;
        }

        /// <summary>
        /// Fades to the opacity, showing the element first and hiding it once faded out; a new call
        /// cancels the running one.
        /// </summary>
        public static Task SafeFadeTo(this VisualElement element, double opacity)
        {
            return Safe(element, opacity > 0, () => element.FadeTo(opacity), () => element.Opacity);
        }

        public static Task SafeScaleAndVisibilityTo(this VisualElement element, bool visible)
        {
            return element.SafeScaleAndVisibilityTo(visible ? 1 : 0);
        }

        /// <summary>
        /// Scales to the value, showing the element first and hiding it once scaled to 0; a new call
        /// cancels the running one.
        /// </summary>
        public static Task SafeScaleAndVisibilityTo(this VisualElement element, double scale)
        {
            return Safe(element, scale > 0, () => element.ScaleTo(scale), () => element.Scale);
        }

        private static async Task Safe(VisualElement element, bool show, Func<Task> animate, Func<double> value)
        {
            ViewExtensions.CancelAnimations(element);
            if (show)
                element.IsVisible = true;
            await animate();
            // A later call that shows it again has stopped this one short of 0.
            if (!show && value() <= 0)
                element.IsVisible = false;
        }
    }
}
