/*
 * Code-behind for a page of selectable patient appointment summaries, passing user events to a
 * view model that the XAML sets as binding context. The view model initializes once on first
 * appearance and again whenever the date or picker selection changes. While the page is visible, a
 * timer refreshes dates every five seconds.
 */
using System;
using System.Timers;
using LannoTix.Models.Api;
using LannoTix.ViewModels.Appointments;
using LannoTix.ViewModels.Sms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LannoTix.Views.Xaml.SMS
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SmsSummariesView : ContentPage
	{
		private readonly SmsSummariesViewModel _summariesViewModel;
		private readonly Timer _timer;
		private bool _isInitialized;

		public SmsSummariesView()
		{
			InitializeComponent();
			// The binding context exists only after InitializeComponent runs, so this cast must
			// follow it.
			_summariesViewModel = (SmsSummariesViewModel)base.BindingContext;
			_timer = new Timer();
			_timer.Elapsed += delegate
			{
				_summariesViewModel.RefreshDates();
			};
			_timer.Interval = 5000.0;
		}

		protected override async void OnAppearing()
		{
			// The flag is set before the await, so an appearance during initialization does not
			// start a second one.
			if (!_isInitialized)
			{
				_isInitialized = true;
				await _summariesViewModel.Initialize();
			}
			_timer.Start();
			base.OnAppearing();
		}

		protected override void OnDisappearing()
		{
			_timer.Stop();
			base.OnDisappearing();
		}

		private async void SendAllButton_OnClicked(object sender, EventArgs e)
		{
			await Mobile.Forms.Core.Views.Utils.AnimationHelper.TapButtonAnimation(sender);
			await _summariesViewModel.SendAll();
		}

		private async void DatePicker_OnDateSelected(object sender, DateChangedEventArgs e)
		{
			await _summariesViewModel.Initialize();
		}

		private async void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
		{
			// The picker can raise this during InitializeComponent, before the view model field is
			// assigned.
			if (_summariesViewModel != null)
			{
				await _summariesViewModel.Initialize();
			}
		}

		private void SelectAllTapGestureRecognizer_OnTapped(object sender, EventArgs e)
		{
			SelectAll.IsChecked = !SelectAll.IsChecked;
			_summariesViewModel.CheckAllItems(SelectAll.IsChecked);
		}

		private void SelectAll_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			_summariesViewModel.CheckAllItems(e.Value);
		}

		private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
		{
			SelectionViewModel<PatientAppointmentSummary> selectionViewModel = (SelectionViewModel<PatientAppointmentSummary>)((VisualElement)(sender as VisualElement)).BindingContext;
			// In SMS mode a tap toggles the row's selection; otherwise it selects the row and
			// sends its SMS at once.
			if (AppConfig.IsSmsApp)
			{
				selectionViewModel.IsSelected = !selectionViewModel.IsSelected;
			}
			else
			{
				selectionViewModel.IsSelected = true;
				await _summariesViewModel.SendSms(selectionViewModel, null, null);
			}
		}
	}
}
