/*
 * Popup page that, on a radio button selection change, raises Selected, notifies an
 * IPickerViewModel binding context, then closes itself.
 */
using System;
using LannoTix.ViewModels;
using Mobile.Forms.Core.Views.UserControls;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerView : PopupPage
    {
        public event EventHandler Selected;

        public PickerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML is loaded before the binding context
        /// is set.
        /// </summary>
        public PickerView(object vm) : this()
        {
            BindingContext = vm;
        }

        /// <summary>
        /// The text and isselected arguments are unused, so any change closes the popup.
        /// </summary>
        private async void RadioButtonBase_OnSelectionChanged(string text, bool isselected)
        {
            Selected?.Invoke(this, EventArgs.Empty);

            if (BindingContext is IPickerViewModel vm)
            {
                vm.RaiseSelected();
            }

            // Closing comes last, so both notifications run before the modal pops.
            await Navigation.PopModalAsync();
        }
    }
}
