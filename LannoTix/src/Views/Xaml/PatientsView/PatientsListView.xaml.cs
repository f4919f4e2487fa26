/*
 * Shows a list of patients in one of two modes. Without a callback, picking a patient opens a
 * tabbed patient view. With a callback, the page acts as a picker and hands the chosen patient to
 * the callback on the main thread. SetViewModel must be called before the page appears or the
 * search text changes, because both paths use the view model.
 */
using System;
using System.Threading.Tasks;
using Mobile.Forms.Core.Extensions;
using LannoTix.Models.Api.Push;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Patients;
using LannoTix.Views.PagesBase;
using LannoTix.Views.Xaml.PatientViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.PatientsView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PatientsListView : ContentPageBase
	{
		private PatientsViewModel _patientsViewModel;
		private readonly Func<Patient, Task> _callBack;
		private readonly bool _shouldInitialize;

		public PatientsListView()
			: this(null)
		{
		}

		public PatientsListView(Func<Patient, Task> callBack)
		{
			_callBack = callBack;

			InitializeComponent();

			IconImageSource = "ic_users";

			// A null callback means browse mode. A callback switches to picker mode, which also
			// shows an iOS-only top bar.
			if (callBack == null)
			{
				PatientList.ItemSelected += async (s, e) => await PatientSelected(s, e);
			}
			else
			{
				Title = "Sélectionnez un patient";
				if (Device.RuntimePlatform == Device.iOS)
				{
					TopiOS.IsVisible = true;
				}
				PatientList.ItemSelected += PatientSelectedCallBack;
				_shouldInitialize = true;
			}
		}

		public void SetViewModel(PatientsViewModel patientsViewModel)
		{
			BindingContext = patientsViewModel;
			_patientsViewModel = patientsViewModel;
		}

		protected override async void OnAppearing()
		{
			if (this.IsModal())
				BackButton.IsVisible = true;

			// Only picker mode reloads the view model, and it does so on every appearance, not
			// just the first.
			if (_shouldInitialize)
				await _patientsViewModel.Initialize();

			base.OnAppearing();
		}

		private async Task PatientSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing the selection after navigating raises this event again with null, and this
			// check ignores it.
			if (e.SelectedItem == null)
				return;

			var patient = e.SelectedItem as Patient;
			await Navigation.PushAsync(new PatientTabbedView(patient.Id, patient.LastName, patient.FirstName, NotificationRedirection.Patient));
			((ListView) sender).SelectedItem = null;
		}

		private void PatientSelectedCallBack(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
				return;
			
			var patient = e.SelectedItem as Patient;
			Device.BeginInvokeOnMainThread(async () => { await _callBack.Invoke(patient); });
		}

		private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			await _patientsViewModel.Filter();
		}

		private async void Button_OnClicked(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync();
		}
	}
}
