/*
 * A check box control whose bindable IsToggled value shows or hides the CheckMark element. The
 * mark is refreshed when the binding context changes, when the value changes, and after a tap. A
 * tap awaits the shared tap animation, flips the value, then raises Toggled with the new state.
 * TextColor is stored in a field and copied onto FaSquare.
 */
using System;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBox
    {
        #region Fields

        /// <summary>
        /// The binding is two-way by default, so a tap's new value flows back to the bound source.
        /// The default of false keeps the mark hidden.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty =
            BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(CheckBox), false,
                defaultBindingMode: BindingMode.TwoWay);

        public event EventHandler<ToggledEventArgs> Toggled;

        private Color _textColor;

        #endregion Fields

        #region Constructors

        public CheckBox()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Overrides

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Brings the mark in line with a value that may have arrived with the new context.
            SetCheckIcon();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // SetValue raises this with the property's name, even when a binding sets it, so the
            // mark follows changes that bypass the setter.
            if (propertyName == "IsToggled")
            {
                SetCheckIcon();
            }
        }

        #endregion Overrides

        #region Private methods

        private void SetCheckIcon()
        {
            CheckMark.IsVisible = IsToggled;
        }

        #endregion Private methods

        #region Methods

        public bool IsToggled
        {
            get => (bool) GetValue(IsToggledProperty);
            set
            {
                if (IsToggled == value)
                {
                    return;
                }

                SetValue(IsToggledProperty, value);
                OnPropertyChanged(nameof(IsToggled));
            }
        }

        public Color TextColor
        {
            get => _textColor;
            set
            {
                if (_textColor == value)
                {
                    return;
                }

                _textColor = value;
                OnPropertyChanged();
                FaSquare.TextColor = value;
            }
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The value and the Toggled event change only after the animation completes.
            await AnimationHelper.TapButtonAnimation(sender);
            IsToggled = !IsToggled;
            SetCheckIcon();
            Toggled?.Invoke(sender, new ToggledEventArgs(IsToggled));
        }

        #endregion Methods
    }
}
