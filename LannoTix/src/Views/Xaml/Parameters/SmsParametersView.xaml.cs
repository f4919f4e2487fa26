/*
 * Shows the SMS settings panel and drives its view model, which the XAML supplies as the binding
 * context. The view model is initialized when the panel appears. When the panel disappears,
 * settings are saved and, in the SMS app variant, also sent. A toggle turns automatic reminders on
 * or off, and a help button opens the SMS log page.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Interfaces.Views;
using LannoTix.ViewModels.Parameters;
using LannoTix.Views.PagesBase;
using LannoTix.Views.Xaml.Reminders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Parameters
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SmsParametersView : ScrollView, IWrappedView
	{
		private readonly SmsParametersViewModel _smsParametersViewModel;
		public SmsParametersView()
		{
			InitializeComponent();
			// The XAML assigns BindingContext during InitializeComponent, so this cast must come
			// after it; a context of another type throws here.
			_smsParametersViewModel = (SmsParametersViewModel) BindingContext;
            SmsReminderCheckBox.Text = AppConfig.IsSmsApp ? "Configurer le texte du sms de rappel de rendez-vous" :
                "Configurer le texte par défaut du sms";
		}

        public string Title => "Paramètres SMS";

        public async Task OnAppearing()
        {
			await _smsParametersViewModel.Initialize();
		}

        public async Task OnDisappearing()
        {
            _smsParametersViewModel.SaveSettings();
            // Saving happens every time, but sending is limited to the SMS app configuration.
            if (AppConfig.IsSmsApp)
            {
                await _smsParametersViewModel.Send();
            }
        }

	    private ContentPageBase _parentPage;

	    public ContentPageBase ParentPage
	    {
		    get { return _parentPage; }
		    set
		    {
			    // Setting the same page again skips both the assignment and the change
			    // notification.
			    if (Equals(_parentPage, value)) return;
			    _parentPage = value;
			    OnPropertyChanged("ParentPage");
		    }
	    }


        private async void Switch_OnToggled(object sender, ToggledEventArgs e)
        {
            var val = e.Value;
            // Reads the current BindingContext instead of the cached field and does nothing when
            // it is null.
            var vm = (SmsParametersViewModel)BindingContext;
            if (vm != null) await vm.ActivateAutomaticReminders(val);
        }

        private async void ReminderHelpButton_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SmsLogsView(true));
		}
    }
}
