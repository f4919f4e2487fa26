/*
 * Grid control that shows a title and a status marker for one refresh step, where the step's state
 * is Waiting, InProgress, Success or Error. Title writes straight into TitleLabel. State is stored
 * in a bindable property, and the overridden OnPropertyChanged switches between the icon and the
 * activity indicator whenever a State change is announced. TitleLabel, Icon and ActivityIndicator
 * come from the XAML loaded by InitializeComponent, so both setters depend on the constructor
 * having run.
 */
using System;
using LannoTix.Models.Enums;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using Xamarin.Forms;

namespace LannoTix.Views.UserControls
{
    public partial class RefreshItemView : Grid
    {
        private string _title;

        /// <summary>
        /// The default is Waiting, but the visuals are set only when a State change is announced,
        /// so a new control shows the XAML's initial look until State first changes.
        /// </summary>
        public static readonly BindableProperty StateProperty = BindableProperty.Create(
            nameof(State),
            typeof(RefreshState),
            typeof(RefreshItemView),
            RefreshState.Waiting,
            BindingMode.OneWay);

        public RefreshItemView()
        {
            InitializeComponent();
        }

        public string Title
        {
            get => _title;
            set
            {
                // Ordinal comparison, so a change in letter case counts as a new title, and
                // setting null over null returns early.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }

                _title = value;
                // CallerMemberName supplies "Title", which the override passes straight to the
                // base without touching the visuals.
                OnPropertyChanged();
                TitleLabel.Text = value;
            }
        }

        public RefreshState State
        {
            get => (RefreshState)GetValue(StateProperty);
            set
            {
                if (State == value)
                {
                    return;
                }
                
                // A binding sets the value through SetValue without going through this setter, and
                // the visuals still update because BindableObject announces the change by the
                // property name.
                SetValue(StateProperty, value);
                OnPropertyChanged();
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            switch (propertyName)
            {
                case nameof(State):
                    // Any value outside the four known members, such as a cast integer, reaches
                    // the default branch and throws.
                    switch (State)
                    {
                        case RefreshState.Waiting:
                            Icon.IsVisible = true;
                            ActivityIndicator.IsVisible = false;
                            Icon.Icon = AwesomeCharV5.CodeSolid;
                            break;
                        case RefreshState.InProgress:
                            Icon.IsVisible = false;
                            ActivityIndicator.IsVisible = true;
                            break;
                        case RefreshState.Success:
                            Icon.IsVisible = true;
                            ActivityIndicator.IsVisible = false;
                            Icon.Icon = AwesomeCharV5.CheckCircleSolid;
                            break;
                        case RefreshState.Error:
                            Icon.IsVisible = true;
                            ActivityIndicator.IsVisible = false;
                            Icon.Icon = AwesomeCharV5.DatabaseSolid;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
            }

            // The base call comes after the visuals are updated, so PropertyChanged listeners see
            // the icon and indicator already in their new state.
            base.OnPropertyChanged(propertyName);
        }
    }
}
