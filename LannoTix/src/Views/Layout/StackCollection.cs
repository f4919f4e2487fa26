/*
 * Gives a StackLayout the same batched AddRange and RemoveRange as GridCollection. _isLoaded turns
 * false for a batch and true just before its last child change, and LayoutChildren skips placement
 * while it is false.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace LannoTix.Views.Layout
{
    public class StackCollection : StackLayout
    {
        private bool _isLoaded = true;

        public void AddRange(IList<View> views, bool resetChildren = false)
        {
            // Null or empty input only clears the children when resetChildren is set, and the flag
            // is left untouched.
            if (views == null || !views.Any())
            {
                if (resetChildren)
                {
                    Children.Clear();
                }

                return;
            }

            _isLoaded = false;

            if (resetChildren)
            {
                Children.Clear();
            }

            for (var i = 0; i < views.Count; i++)
            {
                if (i == views.Count - 1)
                {
                    _isLoaded = true;
                }

                Children.Add(views[i]);
            }
        }


        public void RemoveRange(IList<View> views)
        {
            if (views == null || !views.Any())
            {
                return;
            }

            _isLoaded = false;

            for (var i = 0; i < views.Count; i++)
            {
                if (i == views.Count - 1)
                {
                    _isLoaded = true;
                }

                Children.Remove(views[i]);
            }
        }

        /// <summary>
        /// Placement resumes through the base StackLayout once the flag is true again.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (!_isLoaded)
            {
                return;
            }

            base.LayoutChildren(x, y, width, height);
        }
    }
}
