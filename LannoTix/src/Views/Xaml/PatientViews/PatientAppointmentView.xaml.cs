/*
 * Builds the patient appointment page from its XAML, gives it a calendar tab icon on iOS only, and
 * hands every item selection in its list to NavigateToAppointment.
 */
using System;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.ViewModels;
using LannoTix.ViewModels.Appointments;
using LannoTix.Views.PagesBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.Views.Xaml.UserControls;

namespace LannoTix.Views.Xaml.PatientViews
{
    public partial class PatientAppointmentView : ContentPageBase
    {
        public PatientAppointmentView()
        {
            InitializeComponent();

            // Set the tab icon on iOS
            if (Device.RuntimePlatform == Device.iOS)
            {
                Icon = "calendar";
            }
            
            // Both the sender and the event args of each selection are forwarded, and the call is
            // awaited inside an async lambda.
            List.InnerListView.ItemSelected += async (s, e) => await NavigateToAppointment(s, e);
        }
    }
}
