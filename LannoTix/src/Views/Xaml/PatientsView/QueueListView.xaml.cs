/*
 * Lists queued patients and, when one is selected, opens that patient's tabbed view with Patient
 * as its notification redirection.
 */
using System;
using System.Collections.Generic;
using LannoTix.Models;
using LannoTix.Models.Api.Push;
using LannoTix.Views.PagesBase;
using LannoTix.Views.Xaml.PatientViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.PatientsView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueListView : ContentPageBase
    {
        #region Constructor

        public QueueListView()
        {
            InitializeComponent();
            IconImageSource = "ic_user_clock";
            // Handles selection on the inner ListView of the List element.
            List.InnerListView.ItemSelected += NavigateToPatient;
        }

        #endregion

        #region Private Methods

        private async void NavigateToPatient(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem after navigation raises ItemSelected again with null; this
            // check ignores that second event.
            if (e.SelectedItem == null)
                return;
            var patient = e.SelectedItem as PatientQueueModel;
            await Navigation.PushAsync(new PatientTabbedView(patient.PatientId, patient.Patient.LastName,
                patient.Patient.FirstName, NotificationRedirection.Patient));
            ((ListView)sender).SelectedItem = null;
        }

        #endregion
    }
}
