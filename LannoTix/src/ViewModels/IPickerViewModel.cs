/*
 * Picker view model pairing a Selected event with a RaiseSelected method.
 */
using System;

namespace LannoTix.ViewModels
{
    public interface IPickerViewModel
    {
        event EventHandler Selected;

        void RaiseSelected();
    }
}
