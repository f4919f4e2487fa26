using System;
using Xamarin.Forms;

namespace LannoTix.Views.UserControls
{
    /// <summary>
    /// A TimePicker that reports every change of its Time, picked or bound.
    /// </summary>
    public class CustomTimePicker : TimePicker
    {
        public event EventHandler TimeChanged;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(Time))
            {
                TimeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
