/*
 * Runs a modal popup where the user picks appointment slots: a range slider sets the hour window,
 * a list shows days, and tapping a day fills a four-column grid of appointment cells on a panel
 * that slides up from the bottom. While the page is visible it copies the view model's minimum and
 * maximum (and, on UWP only, lower and upper) values into the slider. Finishing a drag asks the
 * view model to rebuild the day groups. Validate or cancel updates or clears the slot selection in
 * the view model before closing the modal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Mobile.Forms.Core.Views.UserControls;
using LannoTix.Models;
using LannoTix.Models.Ui;
using LannoTix.ViewModels;
using LannoTix.Views.Xaml.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.AppointmentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectSlotModalView : PopupPage
    {
        private readonly NewAppointmentViewModel _newAppointmentViewModel;

        public SelectSlotModalView(NewAppointmentViewModel vm)
        {
            _newAppointmentViewModel = vm;
            BindingContext = vm;
            InitializeComponent();

            // On UWP the two buttons get a fixed width of 50; other platforms keep their XAML
            // sizing.
            if (Device.RuntimePlatform == "UWP")
            {
                SyncButton.WidthRequest = 50;
                CheckAwesome.WidthRequest = 50;
            }
            // Thumb labels are produced by FormatLabel below instead of the slider's default text.
            RangeSlider.FormatLabel = FormatLabel;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The handler is attached only while the page is shown and detached in OnDisappearing,
            // so view-model changes stop reaching the slider once the popup is gone.
            _newAppointmentViewModel.PropertyChanged += NewAppointmentViewModelOnPropertyChanged;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _newAppointmentViewModel.PropertyChanged -= NewAppointmentViewModelOnPropertyChanged;
        }

        private void NewAppointmentViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(NewAppointmentViewModel.MaximumValue):
                    RangeSlider.MaximumValue = _newAppointmentViewModel.MaximumValue;
                    break;

                case nameof(NewAppointmentViewModel.MinimumValue):
                    RangeSlider.MinimumValue = _newAppointmentViewModel.MinimumValue;
                    break;
            }

            // Only on UWP are the thumb positions pushed from the view model here; on other
            // platforms this handler leaves LowerValue and UpperValue untouched.
            if (Device.RuntimePlatform == "UWP")
            {
                switch (e.PropertyName)
                {
                    case nameof(NewAppointmentViewModel.LowerValue):
                        RangeSlider.LowerValue = _newAppointmentViewModel.LowerValue;
                        break;

                    case nameof(NewAppointmentViewModel.UpperValue):
                        RangeSlider.UpperValue = _newAppointmentViewModel.UpperValue;
                        break;
                }
            }
        }

        private static string FormatLabel(Xamarin.RangeSlider.Common.Thumb thumb, float f)
        {
            // The cast truncates, so a thumb at 9.7 is labelled "9:00".
            var time = (int)f;
            return $"{time}:00";
        }

        private void RangeSlider_OnDragCompleted(object sender, EventArgs e)
        {
            // Groups are rebuilt once per drag, when it ends, rather than on every slider
            // movement.
            _newAppointmentViewModel.GenerateAppointmentGroups();
        }

        private async void RangeSlider_OnDragStarted(object sender, EventArgs e)
        {
            // The panel is hidden as dragging starts because the day it shows is about to be
            // regenerated.
            await ShowAppointmentsPanel(false);
        }

        private async void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            var appointmentGroup = (AppointmentGroup)e.SelectedItem;
            // Resetting the selection lets the same day be tapped again; the event this reset
            // raises hits the null check above and returns.
            AppointmentDaysListView.SelectedItem = null;
            SelectedDateLabel.Text = appointmentGroup.Date.ToString("dddd d MMMM");
            // The grid is rebuilt from scratch for each selected day.
            HoursGrid.Children.Clear();
            HoursGrid.RowDefinitions.Clear();
            var appointments = appointmentGroup.Appointments;
            // Row count is a ceiling division by four: 10 appointments give 2 full rows plus 1
            // partial row, so 3.
            var nbApps = appointments.Count / 4;
            if (appointments.Count % 4 > 0)
            {
                nbApps++;
            }

            for (var i = 0; i < nbApps; i++)
            {
                HoursGrid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = 40 });
                var cell = new AppointmentCell(AppointmentsPanel, _newAppointmentViewModel);
                // Column 0 of every row always has an appointment because the row count is rounded
                // up; columns 1 to 3 may be past the end and are checked in AddAppointmentCell.
                cell.SetAppointment(appointments[i * 4], appointmentGroup);
                HoursGrid.Children.Add(cell, 0, i);
                AddAppointmentCell(appointments, i, appointmentGroup, 1);
                AddAppointmentCell(appointments, i, appointmentGroup, 2);
                AddAppointmentCell(appointments, i, appointmentGroup, 3);
            }

            await ShowAppointmentsPanel(true);
        }

        private void AddAppointmentCell(List<Appointment> appointments, int i,
            AppointmentGroup appointmentGroup, int left)
        {
            // With 10 appointments and row i = 2, column 1 maps to index 9 and is added, while
            // column 2 maps to index 10 and is skipped.
            var index = i * 4 + left;
            if (index >= appointments.Count)
            {
                return;
            }

            var cell = new AppointmentCell(AppointmentsPanel, _newAppointmentViewModel);
            cell.SetAppointment(appointments[index], appointmentGroup);
            HoursGrid.Children.Add(cell, left, i);
        }

        private async void HideAppointmentHoursSelectionButton_OnClicked(object sender, EventArgs e)
        {
            await ShowAppointmentsPanel(false);
        }

        private async void RefreshAppointmentsButton_OnClicked(object sender, EventArgs e)
        {
            // The panel slides away before the reload so it does not show stale hours.
            await ShowAppointmentsPanel(false);
            await _newAppointmentViewModel.Refresh();
        }

        private async void ValidateSlotsSelectionButton_OnClicked(object sender, EventArgs e)
        {
            _newAppointmentViewModel.UpdateSelectedSlots();
            await Navigation.PopModalAsync();
        }

        private async void CancelSlotsSelectionButton_OnClicked(object sender, EventArgs e)
        {
            _newAppointmentViewModel.UnSelectSlots();
            await Navigation.PopModalAsync();
        }

        private async Task ShowAppointmentsPanel(bool show)
        {
            // The main page height is used as the off-screen offset below the visible area.
            var pageHeight = Application.Current.MainPage.Height;
            if (show)
            {
                // The panel is placed just below the screen before it becomes visible, then slides
                // up to 0 over 250 ms.
                AppointmentsPanel.TranslationY = pageHeight;
                AppointmentsPanel.IsVisible = true;
                try
                {
                    await AppointmentsPanel.TranslateTo(0, 0, 250);
                }
                catch (Exception)
                {
                    // If the animation throws, the panel is snapped to where the animation would
                    // have ended.
                    AppointmentsPanel.TranslationY = 0;
                }
            }
            else
            {
                try
                {
                    await AppointmentsPanel.TranslateTo(0, pageHeight, 250);
                }
                catch (Exception)
                {
                    AppointmentsPanel.TranslationY = pageHeight;
                }

                // The panel is made invisible only after the slide-down has finished or been
                // snapped.
                AppointmentsPanel.IsVisible = false;
            }
        }
    }
}
