/*
 * Lets the user choose one of four ways to fill a date in a user's agenda. The constructor stores
 * the date and user id and gives the date to the view model built by the XAML. Each tap handler
 * plays a tap animation first and only then pushes its page, passing on that same date and user
 * id.
 */
using System;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.ViewModels.Agenda;
using LannoTix.Views.Xaml.Agenda.NewSlotViews;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSlotDispatcher
    {
        private readonly DateTime _dateTime;
        private readonly string _userId;

        public NewSlotDispatcher(DateTime date, string userId)
        {
            _userId = userId;
            InitializeComponent();
            // This line relies on InitializeComponent having set BindingContext to a
            // NewSlotDispatcherViewModel, so it must come after that call.
            var viewModel = (NewSlotDispatcherViewModel)BindingContext;
            _dateTime = viewModel.DateTime = date;
            AddPopModalToolbarItem();
        }
        
        private async void AssignWeek_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new AssignWeek(_dateTime, _userId));
        }

        private async void NewSlot_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new NewSlotView(_dateTime, _userId));
        }

        private async void AddPatient_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // The same page serves both patient and private entries, and only the last argument
            // differs: false here, true in AddPrivate_OnTapped.
            await Navigation.PushAsync(new NewSlotAddPatientView(_dateTime, _userId, false));
        }
        
        private async void AddPrivate_OnTapped(object sender, EventArgs e)
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushAsync(new NewSlotAddPatientView(_dateTime, _userId, true));
        }
    }
}
