/*
 * Lists appointments still to do: the page takes its view model from the XAML binding context,
 * handles item selection in its list, and reloads the view model each time it appears.
 */
using System;
using LannoTix.ViewModels;
using LannoTix.Views.PagesBase;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.AppointmentViews
{
    public partial class AppointmentToDoView : ContentPageBase
    {
        #region Commandes

        readonly AppointmentToDoViewModel _appointmentToDoViewModel;

        #endregion

        #region Constructeurs

        public AppointmentToDoView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets BindingContext from the XAML; a context
            // of another type throws InvalidCastException here.
            _appointmentToDoViewModel = (AppointmentToDoViewModel)BindingContext;

            List.InnerListView.ItemSelected += async (s, e) => await NavigateToAppointment(s, e);

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Icon = "Check_File";
            }

        }

        protected override async void OnAppearing()
        {
            // Awaited first, so base.OnAppearing runs only after the view model has loaded.
            await _appointmentToDoViewModel.Initialize();
            base.OnAppearing();
        }

        #endregion
    }
}
