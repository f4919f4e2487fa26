/*
 * Hosts one patient's tabs. The parameterized constructor builds and binds the view model, adds a
 * refresh toolbar item, and picks the starting tab from the redirection target. Switching to the
 * appointments or notifications tab loads that data. Appearing initializes the view model, and
 * SetMessage forwards to its message box.
 */
using System;
using LannoTix.Helpers;
using LannoTix.Models.Api.Push;
using LannoTix.ViewModels.Patients;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.Views.PagesBase;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Mobile.Core.Helpers;
using static Mobile.Forms.Core.MobileSizes;

namespace LannoTix.Views.Xaml.PatientViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientTabbedView : TabbedPage
    {
      private readonly PatientViewModel _patientViewModel;

      public PatientTabbedView()
      {
        InitializeComponent();
        MobileUnity.Resolve<ITracker>().Send("App", "Patient details");
      }

      public PatientTabbedView(int id, string lastName, string firstName, NotificationRedirection destination = NotificationRedirection.Patient)
      {
        _patientViewModel = new PatientViewModel(id, lastName, firstName);
        this.BindingContext = _patientViewModel;

        //toolbar
        ToolbarItems.Add(new ToolbarRefresh(_patientViewModel));

        InitializeComponent();

        // Runs after InitializeComponent, because that call creates AppointmentsPage and
        // NotificationsPage. Any other destination, including the default Patient, keeps the first
        // tab.
        switch (destination)
        {
          case NotificationRedirection.PatientAppoitments:
            CurrentPage = AppointmentsPage;
            break;
          case NotificationRedirection.PatientNotifications:
            CurrentPage = NotificationsPage;
            break;
        }

        PatientDetailsView.SetViewModel(_patientViewModel);

        // The handler is subscribed after the starting tab is chosen, so choosing it above
        // triggers no load.
        CurrentPageChanged += OnCurrentPageChanged;
      }

      private async void OnCurrentPageChanged(object sender, EventArgs e)
      {
        if (this.CurrentPage == AppointmentsPage)
        {
          await _patientViewModel.LoadAppointmentsAsync();
        }

        if (this.CurrentPage == NotificationsPage)
        {
          await _patientViewModel.LoadNotificationsAsync();
        }
      }

      protected override async void OnAppearing()
      {
        base.OnAppearing();

        await _patientViewModel.Initialize();
      }

      public void SetMessage(IHaveMessages res)
      {
        _patientViewModel.MessageBox.SetMessage(res);
      }
    }
}
