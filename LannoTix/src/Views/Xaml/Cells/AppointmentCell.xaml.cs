/*
 * A tappable cell that shows one appointment and switches its selection on and off. The owner
 * creates it with a panel to hide and the view model, then calls SetAppointment, which binds the
 * appointment and stores its group. Each tap flips IsSelected, hides the panel when the
 * appointment becomes selected, and has the group rebuild its description and UI.
 */
using Mobile.Core.Extensions;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Ui;
using LannoTix.ViewModels;
using System;
using System.Security.Cryptography;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentCell
    {
        private Appointment _appointment;
        private AppointmentGroup _appointmentGroup;
        private readonly VisualElement _appointmentsPanel;
        private NewAppointmentViewModel _newAppointmentViewModel;

        public AppointmentCell(VisualElement appointmentsPanel, NewAppointmentViewModel newAppointmentViewModel)
        {
            _newAppointmentViewModel = newAppointmentViewModel;
            _appointmentsPanel = appointmentsPanel;
            InitializeComponent();
        }

        /// <summary>
        /// Must run before the first tap, because the tap handler uses both stored objects.
        /// </summary>
        public void SetAppointment (Appointment appointment, AppointmentGroup appointmentGroup)
        {
            _appointmentGroup = appointmentGroup;
            _appointment = appointment;
            BindingContext = _appointment;
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            _appointment.IsSelected = !_appointment.IsSelected;
            if (_appointment.IsSelected)
            {
                _appointmentsPanel.IsVisible = false;
                // On UWP the group collection is refreshed explicitly after a selection.
                if (Device.RuntimePlatform == Device.UWP)
                {
                    _newAppointmentViewModel.AppointmentGroups.UpdateCollection();
                }
            }

            // This runs both when selecting and when deselecting, so the group always shows the
            // new state.
            _appointmentGroup.SetDescription();
            _appointmentGroup.UpdateUi();
        }
    }
}
