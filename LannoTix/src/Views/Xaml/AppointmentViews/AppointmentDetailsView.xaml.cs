/*
 * Shows one appointment or slot and keeps a panel of action buttons in step with its status.
 * SetViewModel moves the PropertyChanged subscription to the new view model and rebuilds the
 * panel. Each later change of Appointment rebuilds the panel again on the main thread. A rebuild
 * runs five status handlers in turn; each adds its buttons when the status matches and removes
 * them otherwise, and buttons are matched only by their label text. Button handlers either ask for
 * confirmation and then call the view model, or push an AppointmentEdit or MoveAppointmentView
 * page for the current appointment id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Mobile.Core.Views.AwesomeV5;
using LannoTix.Models;
using Xamarin.Forms.Xaml;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Push;
using LannoTix.Models.Db;
using LannoTix.ViewModels;
using LannoTix.ViewModels.Appointments;
using LannoTix.ViewModels.Patients;
using LannoTix.Views.PagesBase;
using LannoTix.Views.Xaml.PatientViews;
using Newtonsoft.Json;
using Mobile.Forms.Core.Views.UserControls;
using LannoTix.Views.UserControls;

namespace LannoTix.Views.Xaml.AppointmentViews
{
    /// <summary>
    /// Appointment/Slot details view
    /// </summary>
    public partial class AppointmentDetailsView : ContentPageBase
    {
        /// <summary>
        /// Appointment/Slot view model
        /// </summary>
        private AppointmentViewModel _appointmentViewModel;

        /// <summary>
        /// Details view constructor
        /// </summary>
        public AppointmentDetailsView()
        {
            Title = "Détails";

            // The icon is set only on iOS; on other platforms the page keeps no icon.
            if (Device.RuntimePlatform.Equals(Device.iOS))
                Icon = "Info";

            InitializeComponent();
        }

        /// <summary>
        /// Sets the selected viewmodel
        /// </summary>
        /// <param name="appointmentViewModel"></param>
        public void SetViewModel(AppointmentViewModel appointmentViewModel)
        {
            // Unsubscribing first stops a replaced view model from still driving this panel. It
            // also means that calling again with the same instance does not attach the handler
            // twice.
            if (_appointmentViewModel != null)
                _appointmentViewModel.PropertyChanged -= AppointmentViewModelOnPropertyChanged;

            _appointmentViewModel = appointmentViewModel;

            // The panel is rebuilt right away for the new appointment rather than waiting for a
            // PropertyChanged. A null view model or appointment leaves the current buttons as they
            // are.
            SetAppointmentActions();

            if (_appointmentViewModel != null)
                _appointmentViewModel.PropertyChanged += AppointmentViewModelOnPropertyChanged;
        }

        /// <summary>
        /// Object <see cref="_appointmentViewModel"/> property change callback
        /// </summary>
        private void AppointmentViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The view model raises its changes from background work; the panel is read and changed on the main thread.
            if (e.PropertyName == nameof(AppointmentViewModel.Appointment))
                Device.BeginInvokeOnMainThread(SetAppointmentActions);
        }
        
        /// <summary>
        /// Appointment action panel setter 
        /// </summary>
        private void SetAppointmentActions()
        {
            if (_appointmentViewModel?.Appointment == null)
                return;

            // Order matters for the shared "Déplacer" label. The Available, ToBeConfirmed and
            // Confirmed handlers can add it, but only the Available handler removes it. For
            // example, moving from Confirmed to Cancelled drops it in this first step, while each
            // of the three statuses that keep it has it added again by its own handler.
            SetAvailabletActions();
            SetToBeConfirmedActions();
            SetConfirmedActions();
            SetToBeCancelledActions();
            SetCancelledActions();
        }

        /// <summary>
        /// Available is an empty slot: it can be deleted, filled with a private appointment or a
        /// patient, or moved.
        /// </summary>
        private void SetAvailabletActions()
        {
            if (_appointmentViewModel.Appointment.Status == AppointmentStatus.Available)
            {
                AddAction(AwesomeCharV5.Trash, "Supprimer", DeleteSlot);
                AddAction(AwesomeCharV5.Fa_User_Secret, "RDV privé", NavigateToAddPrivate);
                AddAction(AwesomeCharV5.Fa_User_Plus, "Mettre un patient", NavigateToAddPatient);
                // "Déplacer" is shared with Confirmed and ToBeConfirmed, so it is removed only
                // for the other statuses.
                AddAction(AwesomeCharV5.Fa_Arrows_Alt, "Déplacer", NavigateToMoveAppointment);
            }
            else
            {
                RemoveAction("Mettre un patient", NavigateToAddPatient);
                RemoveAction("Supprimer", DeleteSlot);
                RemoveAction("RDV privé", NavigateToAddPrivate);
                if (_appointmentViewModel.Appointment.Status != AppointmentStatus.Confirmed &&
                    _appointmentViewModel.Appointment.Status != AppointmentStatus.ToBeConfirmed)
                    RemoveAction("Déplacer", NavigateToMoveAppointment);
            }
        }

        private void SetConfirmedActions()
        {
            if (_appointmentViewModel.Appointment.Status == AppointmentStatus.Confirmed)
            {
                AddAction(AwesomeCharV5.Cancel, "Annuler", NavigateToCancel, 3);
                AddAction(AwesomeCharV5.Fa_Arrows_Alt, "Déplacer", NavigateToMoveAppointment);
            }
            else
            {
                RemoveAction("Annuler", NavigateToCancel);
            }
        }

        private void SetToBeCancelledActions()
        {
            if (_appointmentViewModel.Appointment.Status == AppointmentStatus.ToBeCancelled)
            {
                // This button shares NavigateToCancel with "Annuler", so both open AppointmentEdit
                // with the Cancel action; only the label and the status that shows it differ.
                AddAction(AwesomeCharV5.Cancel, "Confirmer l'annulation", NavigateToCancel, 3);
            }
            else
            {
                RemoveAction("Confirmer l'annulation", NavigateToCancel);
            }
        }

        private void SetCancelledActions()
        {
            // "Remettre" shows for both ToBeCancelled and Cancelled, so a pending cancellation
            // offers both confirming it and resetting it.
            if (_appointmentViewModel.Appointment.Status == AppointmentStatus.ToBeCancelled ||
                _appointmentViewModel.Appointment.Status == AppointmentStatus.Cancelled)
            {
                AddAction(AwesomeCharV5.Fa_Sign_Out_Alt, "Remettre", ResetAppointment, -1);
            }
            else
            {
                RemoveAction("Remettre", ResetAppointment);
            }
        }

        private void SetToBeConfirmedActions()
        {
            if (_appointmentViewModel.Appointment.Status == AppointmentStatus.ToBeConfirmed)
            {
                AddAction(AwesomeCharV5.Check, "Confirmer", ConfirmSlot);
                AddAction(AwesomeCharV5.Cancel, "Refuser", NavigateToRefuse, 3);
                AddAction(AwesomeCharV5.Fa_Arrows_Alt, "Déplacer", NavigateToMoveAppointment);
            }
            else
            {
                RemoveAction("Confirmer", ConfirmSlot);
                RemoveAction("Refuser", NavigateToRefuse);
            }
        }

        private void AddAction(AwesomeCharV5 icon, string text, EventHandler handler, int offset = 0)
        {
            // Returns early when a button with the same label is already in the panel, so
            // rebuilding for an unchanged status adds nothing new. The check is by text alone,
            // whatever the handler.
            if (ActionPanel.Children.OfType<SmallActionButton>().Any(awesomeAction => awesomeAction.Text == text))
                return;

            SmallActionButton action = new SmallActionButton(icon, text)
            {
                CircleColor = Theme.Primary
            };

            // A null handler gives a button that does nothing when clicked.
            if (handler != null)
                action.Clicked += handler;

            // Zero leaves Offset at whatever SmallActionButton sets by default.
            if (offset != 0)
                action.Offset = offset;

            // Each insert goes to index 0, so buttons added later come first. An Available rebuild
            // on an empty panel ends as Déplacer, Mettre un patient, RDV privé, Supprimer.
            Device.BeginInvokeOnMainThread(() => ActionPanel.Children.Insert(0, action));
        }

        private void RemoveAction(string text, EventHandler handler)
        {
            // Iterates a copy of Children so the panel can change during the loop. Every button
            // with this label has the handler detached at once, while the removal itself is queued
            // to the main thread.
            foreach (View panelChild in ActionPanel.Children.ToList())
            {
                if (panelChild is SmallActionButton awesomeAction)
                {
                    if (awesomeAction.Text != text)
                        continue;

                    if (handler != null)
                        awesomeAction.Clicked -= handler;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            ActionPanel.Children.Remove(panelChild);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            //Item have been already removed in the meantime.
                        }
                    }); 
                }
            }
        }

        private async void User_OnTapped(object sender, EventArgs e)
        {
            // The field is copied to a local so the instance checked is the same one used for the
            // push after the await.
            AppointmentViewModel appointmentViewModel = _appointmentViewModel;

            if (appointmentViewModel.Relation?.Patient == null)
                return;

            // Opens the patient's tabbed page with the relation's names and the Patient
            // redirection.
            await Navigation.PushAsync(new PatientTabbedView(appointmentViewModel.PatientId, appointmentViewModel.Relation.Patient?.LastName, appointmentViewModel.Relation.Patient?.FirstName, NotificationRedirection.Patient));
        }

        /// <summary>
        /// Confirm slot occupation
        /// </summary>
        private async void ConfirmSlot(object sender, EventArgs e)
        {
            // DisplayActionSheet returns the tapped button's text. Choosing "Retour" or dismissing
            // gives something other than "Confirmer", so nothing is sent.
            string confirmation = await DisplayActionSheet("Souhaitez-vous confirmer ce rendez-vous?", "Retour", "Confirmer");

            if (confirmation != "Confirmer")
                return;

            await _appointmentViewModel.Confirm();
        }

        /// <summary>
        /// Delete current slot
        /// </summary>
        private async void DeleteSlot(object sender, EventArgs e)
        {

            string confirmation = await DisplayActionSheet("Êtes-vous sûr de vouloir supprimer ce créneau?", "Retour", "Supprimer");

            if (confirmation != "Supprimer")
                return;

            // The page closes only when the view model reports the slot deleted; on false the user
            // stays on the details.
            if (await _appointmentViewModel.DeleteSlot())
            {
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Reset current appoitment
        /// </summary>
        private async void ResetAppointment(object sender, EventArgs e)
        {
            string confirmation = await DisplayActionSheet("Souhaitez-vous remettre ce rendez-vous?", "Retour", "Remettre");

            if (confirmation != "Remettre")
                return;

            // The page stays open; if the view model raises a change of Appointment, the handler
            // above rebuilds the buttons.
            await _appointmentViewModel.Reset();
        }

        /// <summary>
        /// Move current appointment
        /// </summary>
        private async void NavigateToMoveAppointment(object sender, EventArgs e)
        {
            if (_appointmentViewModel?.Appointment == null)
                return;

            // The move page receives only the appointment id.
            await Navigation.PushAsync(new MoveAppointmentView(_appointmentViewModel.Appointment.Id));
        }

        /// <summary>
        /// Navigate to update an appointment 
        /// </summary>
        private async void NavigateToUpdate(object sender, EventArgs e)
        {
            if (_appointmentViewModel?.Appointment == null)
                return;

            await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.Update, false));
        }

        /// <summary>
        /// Navigate to add a patient 
        /// </summary>
        private async void NavigateToAddPatient(object sender, EventArgs e)
        {
            if (_appointmentViewModel?.Appointment == null)
                return;

            await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.AddPatient, false));
        }

        /// <summary>
        /// Navigate to add private an appointment 
        /// </summary>
        private async void NavigateToAddPrivate(object sender, EventArgs e)
        {
            if (_appointmentViewModel?.Appointment == null)
                return;

            // Private booking reuses the AddPatient action and differs from "Mettre un patient"
            // only by isPrivate being true.
            await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.AddPatient, true));
        }

        /// <summary>
        /// Navigate to cancel an appointment 
        /// </summary>
        private async void NavigateToCancel(object sender, EventArgs e)
        {
            if (_appointmentViewModel?.Appointment == null)
                return;

            await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.Cancel, false));
        }

        /// <summary>
        /// Refuse Appointment
        /// </summary>
        private async void NavigateToRefuse(object sender, EventArgs e)
        {
            if (_appointmentViewModel?.Appointment == null)
                return;

            // Refusing an appointment that awaits confirmation reaches the editor as the Unconfirm
            // action.
            await Navigation.PushAsync(new AppointmentEdit(_appointmentViewModel.Appointment.Id, AppointmentAction.Unconfirm, false));
        }
    }
}
