/*
 * ListView subclass whose RaiseUpdateEvent fires UpdateCells to its subscribers, and does nothing
 * when there are none.
 */
using System;
using Xamarin.Forms;

namespace LannoTix.Views.Renderers
{
    public class CustomListView : ListView
    {
        public event EventHandler UpdateCells;

        public void RaiseUpdateEvent()
        {
            UpdateCells?.Invoke(this, EventArgs.Empty);
        }
    }
}
