/*
 * Extends Entry with three boolean flags, each stored in a plain field rather than a
 * BindableProperty, and each announcing a change by its own property name only when the value
 * really differs.
 */
using Xamarin.Forms;

namespace LannoTix.Views.Renderers
{
    public class CustomEntry : Entry
    {
        private bool _hideBorders;
        private bool _removeUnderLine;
        private bool _disableAutoCorrect;

        /// <summary>
        /// Assigning the value a flag already holds returns before notifying, so setting false on a
        /// fresh instance raises nothing, because every field starts as false.
        /// </summary>
        public bool HideBorders
        {
            get => _hideBorders;
            set
            {
                if (_hideBorders == value)
                {
                    return;
                }

                _hideBorders = value;

                // Raising the change by name lets code that watches this entry's PropertyChanged
                // react to the new flag after it has been set.
                OnPropertyChanged(nameof(HideBorders));
            }
        }

        public bool RemoveUnderLine
        {
            get => _removeUnderLine;
            set
            {
                if (_removeUnderLine == value)
                {
                    return;
                }

                _removeUnderLine = value;

                OnPropertyChanged(nameof(RemoveUnderLine));
            }
        }

        public bool DisableAutoCorrect
        {
            get => _disableAutoCorrect;
            set
            {
                if (_disableAutoCorrect == value)
                {
                    return;
                }

                _disableAutoCorrect = value;

                OnPropertyChanged(nameof(DisableAutoCorrect));
            }
        }
    }
}
