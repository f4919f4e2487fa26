/*
 * Extends Calendar with a list of statistic types placed under the grid, one row per type. Tapping
 * a row selects that type, shows a filter icon on it, copies its badge color to the calendar,
 * saves its appointment status in user settings and refreshes the calendar. The constructor
 * restores the saved choice. The SelectedStatisticType setter is where the IsSelected flags, the
 * badge color and the settings are kept in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.Extensions;
using LannoTix.Models;
using LannoTix.Models.Local;
using LannoTix.Views.UserControls;
using Mobile.Forms.Core.Views;
using Color = Xamarin.Forms.Color;
using Grid = Xamarin.Forms.Grid;
using Button = Xamarin.Forms.Button;
using Mobile.Core.Views.AwesomeV5;

namespace LannoTix.Views.Utils
{
    public class CalendarWithStatistics : Calendar
    {
        private CalendarStatisticType _selectedStatisticType;


        public CalendarWithStatistics(IEnumerable<CalendarStatisticType> statisticTypes)
        {
            // Two auto-height rows are added for the "Afficher" label, at row 3, and the statistic
            // list, at row 4.
            this.AddRow(1, GridUnitType.Auto);
            this.AddRow(1, GridUnitType.Auto);
            // Spacing 1 over a background in the border color makes thin separator lines between
            // the type rows.
            var statisticsListView = new StackLayout { Spacing = 1, BackgroundColor = Calendar.BorderColor };
            var label = new Label { Text = "Afficher", TextColor = Theme.TitleColor, FontSize=20 };
            Children.Add(label, 0, 3);

            
            foreach (var statisticType in statisticTypes)
            {
                var statType = BuildStatisticTypeButton(statisticType, ButtonOnClicked);
                statisticsListView.Children.Add(statType);
            }
            this.Children.Add(statisticsListView, 0, 4);

           // First throws if no supplied type has the saved appointment status, and also if the
           // list is empty. Assigning the property also saves the setting again, because nothing
           // is selected yet.
           var appointmentStatus = UserSettings.Current.AgendaNavigationBarStats;
           SelectedStatisticType = statisticTypes.First(x=>x.AppointmentStatus==appointmentStatus);
        }

        /// <summary>
        /// Returns a two-column grid. The label and a transparent, textless button share cell 0,0,
        /// and the icon sits in the auto-width column 1. The button is added after the label, so it
        /// lies on top and catches taps anywhere on the text. The statistic type is set as the
        /// BindingContext of all three controls, so the click handler can read it back from the
        /// sender.
        /// </summary>
        public static Grid BuildStatisticTypeButton(CalendarStatisticType statisticType, EventHandler buttonAction)
        {
            var button = new Button
            { 

                TextColor = Theme.TitleColor,
                BindingContext = statisticType,
                BackgroundColor = Color.Transparent
            };
            button.Clicked += buttonAction;
            var label = new Label
            {
                Text = statisticType.Label,
                TextColor = Theme.TitleColor,
                BindingContext = statisticType,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin=new Thickness(4,0,0,0)
            };


            var labelIcon = new AwesomeLabelV5
            {
                Icon= AwesomeCharV5.FaFilter,
                BindingContext = statisticType,
                Margin= new Thickness(0,4,8,0),
                FontSize=20,
                TextColor = Theme.TitleColor,
                VerticalOptions = LayoutOptions.Center
            };
            // The filter icon is shown only while this type's IsSelected is true, which the
            // SelectedStatisticType setter toggles.
            labelIcon.SetBinding(AwesomeLabelV5.IsVisibleProperty, new Binding("IsSelected"));

            var stackHeader = new Grid
            {
                BackgroundColor = Theme.BackgroundColor,
                Padding = new Thickness(5, 5)
            };
            stackHeader.AddColumn(1, GridUnitType.Star);
            stackHeader.AddColumn(1, GridUnitType.Auto);

            stackHeader.Children.Add(label);
            stackHeader.Children.Add(button);
            stackHeader.Children.Add(labelIcon, 1, 0);

            return stackHeader;
        }


        /// <summary>
        /// Reads the tapped type from the button's BindingContext, set in BuildStatisticTypeButton.
        /// Tapping the type that is already selected does nothing, so no refresh runs.
        /// </summary>
        private async void ButtonOnClicked(object sender, EventArgs eventArgs)
        {
            var button = (Button)sender;
            var itemSelected = (CalendarStatisticType)button.BindingContext;
            if (SelectedStatisticType == itemSelected) return;
            SelectedStatisticType = itemSelected;
            await Refresh();
        }

        public CalendarStatisticType SelectedStatisticType
        {
            get { return _selectedStatisticType; }
            // The setter is private, so a selection comes only from the constructor or a tap.
            private set
            {
                if (Equals(_selectedStatisticType, value)) return;
                // The previous type is cleared before the new one is marked, so at most one icon
                // is visible.
                if (_selectedStatisticType != null)
                {
                    _selectedStatisticType.IsSelected = false;
                }

                // With null, only the old selection is cleared. The badge color and the saved
                // setting stay as they were.
                if (value != null)
                {
                    value.IsSelected = true;
                    BadgeColor = value.BadgeColor;
                    UserSettings.Current.AgendaNavigationBarStats = value.AppointmentStatus;
                    UserSettings.Current.Save();
                }
                _selectedStatisticType = value;
                OnPropertyChanged(nameof(SelectedStatisticType));
            }
        }
    }

}
