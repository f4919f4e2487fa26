/*
 * A modal page that passes its date and user id to the view model from its XAML, reruns the
 * bank-holiday check when the date changes, and closes after a successful send.
 */
using System;
using LannoTix.ViewModels.Agenda;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignWeek : Views.PagesBase.ContentPageBase
    {
        private readonly DateTime _dateTime;
        private readonly AssignWeekViewModel _assignWeekViewModel;
        private readonly string _userId;

        public AssignWeek(DateTime dateTime, string userId)
        {
            _userId = userId;
            _dateTime = dateTime;
            InitializeComponent();
            // The view model is the BindingContext created by the XAML, so this cast must follow
            // InitializeComponent.
            _assignWeekViewModel = (AssignWeekViewModel) BindingContext;
            AddPopModalToolbarItem();
        }

        protected override async void OnAppearing()
        {
            // Awaited before base.OnAppearing, so the base call waits for initialization.
            await _assignWeekViewModel.Initialize(_dateTime, _userId);
            base.OnAppearing();
        }

        private async void Button_OnClicked(object sender, EventArgs e)
        {
            // When Send returns false the page stays open.
            if (await _assignWeekViewModel.Send())
            {
                await Navigation.PopModalAsync();
            }
        }

        private void DatePicker_OnDateSelected(object sender, DateChangedEventArgs e)
        {
            // The field may still be null if the picker fires before the constructor assigns it.
            _assignWeekViewModel?.CheckBankHolidays();
        }
    }
}
