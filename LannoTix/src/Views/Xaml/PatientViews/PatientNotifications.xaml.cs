/*
 * Shows a patient's notifications in a list with item selection turned off, and sets a tab icon on
 * iOS. When the list asks for more items, the handler gets the patient view model and asks it to
 * load the next notifications.
 */
using LannoTix.ViewModels.Patients;
using LannoTix.Views.Xaml.UserControls;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Mobile.Forms.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Mobile.Forms.Core.MobileSizes;

namespace LannoTix.Views.Xaml.PatientViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientNotifications : ContentPage
    {
      private PatientViewModel _patientViewModel;
      public PatientNotifications()
      {
        InitializeComponent();
        List.DisableSelection();
        List.LoadMoreItems += ListOnLoadMoreItems;

        if (Device.RuntimePlatform == Device.iOS)
        {
          this.Icon = (FileImageSource)("Read_Message");
        }
      }

      private async void ListOnLoadMoreItems()
      {
        if (_patientViewModel == null)
        {
          // The view model is read here, not in the constructor, because this page never sets its
          // own binding context. It must hold a PatientViewModel by the first load request.
          _patientViewModel = (PatientViewModel) this.BindingContext;
        }

        await _patientViewModel.LoadMoreNotifications();
      }
    }
}
