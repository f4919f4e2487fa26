/*
 * Shows a modal page for attaching a patient to a new agenda slot at a given date and time, and
 * hands all data work to a view model it creates and binds itself. That view model is initialized
 * only once, on the first appearance, with the date, the private flag and the user id. Picking a
 * patient opens a patient list modally; the chosen patient comes back through a callback that
 * closes that list before passing the patient on. The Add and Close buttons share a lock flag.
 */
using System;
using LannoTix.Models.Db;
using LannoTix.ViewModels.Agenda;
using LannoTix.ViewModels.Patients;
using LannoTix.Views.PagesBase;
using LannoTix.Views.Xaml.PatientsView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda.NewSlotViews
{
	 [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewSlotAddPatientView : ContentPageBase
	{
		private readonly DateTime _dateTime;
		private readonly NewSlotAddPatientViewModel _newSlotAddPatientViewModel;
		private readonly bool _isPrivate;
		/// <summary>
		/// Set once Initialize completes, so later appearances of the page skip it.
		/// </summary>
		private bool _isInitialized;
		/// <summary>
		/// While this is set, taps on Add or Close return at once, so the page is not popped twice.
		/// </summary>
		private bool _isLock;
		private readonly string _userId;

		public NewSlotAddPatientView(DateTime dateTime, string userId, bool isPrivate)
		{
			_userId = userId;
			_isPrivate = isPrivate;
			_dateTime = dateTime;
			_newSlotAddPatientViewModel = new NewSlotAddPatientViewModel();
			BindingContext = _newSlotAddPatientViewModel;
			InitializeComponent();
		}

		protected override async void OnAppearing()
		{
			if (!_isInitialized)
			{
				await _newSlotAddPatientViewModel.Initialize(_dateTime, _isPrivate, _userId);
				_isInitialized = true;
			}

			base.OnAppearing();
		}

		private void NewPatientButton_OnClicked(object sender, EventArgs e)
		{
			_newSlotAddPatientViewModel.DefineNewPatient();
		}

		private async void SelectPatientButton_OnClicked(object sender, EventArgs e)
		{
			var patientListView = new PatientsListView(PatientCallBack);
			patientListView.SetViewModel(new PatientsViewModel());
			await Navigation.PushModalAsync(patientListView);
		}

		private async System.Threading.Tasks.Task PatientCallBack(Patient patient)
		{
			// Closes the patient list modal first, then records the patient.
			await Navigation.PopModalAsync();

			_newSlotAddPatientViewModel.SetPatient(patient);
		}

		private void CancelPatientButton_OnClicked(object sender, EventArgs e)
		{
			_newSlotAddPatientViewModel.CancelPatientSelection();
		}

		private async void RecurrenceCount_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			var entry = (Entry) sender;

			// Clamps the count to 1..52, so "60" becomes "52" and "0" becomes "1". Setting Text
			// raises this handler again with the clamped value. Text that does not parse is left
			// as it is.
			if (int.TryParse(entry.Text, out int val))
			{
				if (val > 52)
				{
					entry.Text = 52.ToString();
				}

				if (val < 1)
				{
					entry.Text = 1.ToString();
				}
			}

			await _newSlotAddPatientViewModel.CheckAppointments();
		}

		private async void Add_OnClicked(object sender, EventArgs e)
		{
			if (_isLock)
			{
				return;
			}

			_isLock = true;

			// Closes the page only when AddPatient reports success. On failure the page stays
			// open, and the lock is released so the user can retry.
			if(await _newSlotAddPatientViewModel.AddPatient())
			{
				await Navigation.PopModalAsync();
			}

			_isLock = false;
		}

		private async void CloseButton_OnClicked(object sender, EventArgs e)
		{
			if (_isLock)
			{
				return;
			}

			_isLock = true;
			await Navigation.PopModalAsync();
			_isLock = false;
		}

		private async void MotivesAssetsSelectorView_OnMotiveSelected(object sender, Motive e)
		{
			// The duration entry is animated only when SelectMotive returns true.
			if (_newSlotAddPatientViewModel.SelectMotive(e))
			{
				await Mobile.Forms.Core.Views.Utils.AnimationHelper.FocusAnimation(DurationEntry);
			}
		}
	}
}
