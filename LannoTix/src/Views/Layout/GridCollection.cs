/*
 * Extends a Grid with batch add, remove and remove-then-add operations that hold back layout while
 * a batch runs. A shared _isLoaded flag turns false when a batch starts and true just before its
 * final child change. LayoutChildren skips placement while the flag is false, so only layout
 * reached from the last change onward runs. Null or empty input changes nothing, except that
 * AddRange with resetChildren still clears the grid.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace LannoTix.Views.Layout
{
    public class GridCollection : Grid
    {
        /// <summary>
        /// Starts true, so a grid that never sees a batch lays out normally.
        /// </summary>
        private bool _isLoaded = true;

        public void AddRange(IList<View> views, bool resetChildren = false)
        {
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
                // The flag flips before the final Add, not after the loop, so a layout pass
                // reached through that last change goes through. For three views, any pass reached
                // during the adds at index 0 and 1 is skipped. If an Add throws earlier, the flag
                // stays false until a later batch completes.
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

        public void RemoveAndAddRange(IList<View> viewsToRemove, IList<View> viewsToAdd, bool forceUiThread = false)
        {
            // Returns only when both lists are null or empty; when one side is empty, the other
            // side still runs.
            if ((viewsToRemove == null || !viewsToRemove.Any()) && (viewsToAdd == null || !viewsToAdd.Any()))
            {
                return;
            }

            _isLoaded = false;

            if (viewsToRemove != null && viewsToRemove.Any())
            {
                foreach (var view in viewsToRemove)
                {
                    Children.Remove(view);
                }
            }

            // The add loop below normally restores the flag, so with nothing to add it is restored
            // here.
            if (viewsToAdd == null || viewsToAdd.Count == 0)
            {
                _isLoaded = true;
                return;
            }

            for (var i = 0; i < viewsToAdd.Count; i++)
            {
                if (i == viewsToAdd.Count - 1)
                {
                    _isLoaded = true;

                    // The last view is queued to the main thread and added after this method
                    // returns, later than the flag flip above. The lambda reads the list's last
                    // element when it runs.
                    if (forceUiThread)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Children.Add(viewsToAdd[viewsToAdd.Count - 1]);
                        });
                    }
                    else
                    {
                        Children.Add(viewsToAdd[i]);
                    }
                }
                else
                {
                    Children.Add(viewsToAdd[i]);
                }
            }
        }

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
