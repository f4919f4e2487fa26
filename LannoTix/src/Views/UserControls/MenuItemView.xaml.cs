/*
 * A grid-based menu entry that shows an icon, a caption and an optional "new" badge, and re-raises
 * taps as its own Tapped event. Text and IsNew are bindable properties, and the OnPropertyChanged
 * override copies their values into the named child elements. Icon is a plain field whose setter
 * pushes the value straight to the icon label.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mobile.Core.Views.AwesomeV5;


namespace LannoTix.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemView : Grid
    {
        private AwesomeCharV5 _icon;

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text", typeof(string), typeof(MenuItemView), null,
            BindingMode.TwoWay);

        public static readonly BindableProperty IsNewProperty = BindableProperty.Create(
            "IsNew", typeof(bool), typeof(MenuItemView), false,
            BindingMode.TwoWay);
        
        public event EventHandler Tapped;

        public MenuItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings set values through SetValue and bypass the CLR setters, so copying values into
        /// the child views is done here rather than in the setters.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            switch (propertyName)
            {
                case nameof(Text):
                    MenuText.Text = Text;
                    break;
                case nameof(IsNew):
                    SetIsNew();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        public AwesomeCharV5 Icon
        {
            get { return _icon; }
            set
            {
                if (_icon == value)
                    return;

                IconLabel.Icon = value;
                _icon = value;
                OnPropertyChanged();
            }
        }
        
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                // Ordinal comparison treats only exact character matches as unchanged, so "Menu"
                // replacing "menu" still updates.
                if (string.Equals(Text, value, StringComparison.Ordinal))
                    return;
                SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        public bool IsNew
        {
            get { return (bool)GetValue(IsNewProperty); }
            set
            {
                if (IsNew == value)
                    return;
                SetValue(IsNewProperty, value);
                OnPropertyChanged();
            }
        }
        
        private void SetIsNew()
        {
            // Hiding the frame leaves the label text in place, since the text is only set when the
            // badge is shown.
            if (!IsNew)
            {
                NotificationFrame.IsVisible = false;
            }
            else
            {
                NotificationLabel.Text = "Nouveau!";
                NotificationFrame.IsVisible = true;
            }
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The gesture recognizer's sender is passed on, not this view.
            Tapped?.Invoke(sender, e);
        }
    }
}
