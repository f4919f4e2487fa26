/*
 * Code-behind for a page that builds an appointment for one patient. It takes its view model from
 * the XAML binding context, subscribes to that model's property changes once, and reinitializes
 * the model with the patient id each time the page appears. The buttons pass this same view model
 * instance to the modal slot views or clear its selection, and the slot panel is rebuilt whenever
 * the selected appointments change. After a successful send, the page pops itself and hands the
 * API result to the nearest patient tab view.
 */
using System.ComponentModel;
using System.Linq;
using LannoTix.ViewModels;
using LannoTix.Views.Xaml.AppointmentViews;
using LannoTix.Views.Xaml.Cells;
using LannoTix.Views.Xaml.PatientViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAppointment : ContentPage
    {
        private readonly int _patientId;
        private readonly NewAppointmentViewModel _newAppointmentViewModel;
        private bool _popPatientList;
        /// <summary>
        /// Guards the PropertyChanged subscription so repeated OnAppearing calls, such as when a
        /// modal closes, do not attach the handler twice and rebuild the panel twice per change.
        /// </summary>
        private bool _isInitialized = false;

        public NewAppointment()
        {
            InitializeComponent();
            // The view model comes from the XAML, so InitializeComponent must run first; the
            // patient constructor chains here to get it.
            _newAppointmentViewModel = (NewAppointmentViewModel) BindingContext;
        }

        public NewAppointment(int patientId, bool popPatientList) : this()
        {
            _popPatientList = popPatientList;
            _patientId = patientId;
        }
        
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!_isInitialized)
            {
                _newAppointmentViewModel.PropertyChanged += NewAppointmentViewModelOnPropertyChanged;
                _isInitialized = true;
            }

            // Runs on every appearance, including each return from a modal view, not only the
            // first.
            await _newAppointmentViewModel.Initialize(_patientId);
        }

        private void NewAppointmentViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NewAppointmentViewModel.SelectedAppointments))
            {
                // The panel is cleared before the null check, so a null selection leaves it empty.
                SelectedSlotsPanel.Children.Clear();
                
                if (_newAppointmentViewModel.SelectedAppointments == null)
                {
                    return;
                }
                
                foreach (var appointmentGroup in _newAppointmentViewModel.SelectedAppointments)
                {
                    var selectedAppointment = new AppointmentDayCell(false)
                        {BindingContext = appointmentGroup};

                    SelectedSlotsPanel.Children.Add(selectedAppointment);
                }
            }
        }

        private void DeleteSlotsButton_OnClicked(object sender, System.EventArgs e)
        {
            _newAppointmentViewModel.ClearSelectedAppointments();
        }

        private async void SelectSlotsButton_OnClicked(object sender, System.EventArgs e)
        {
            _newAppointmentViewModel.GenerateAppointmentGroups();
            await Navigation.PushModalAsync(new SelectSlotModalView(_newAppointmentViewModel));
        }

        private async void NewSlotButton_OnClicked(object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new NewSlotModalView(_newAppointmentViewModel));
        }

        private async void SendButton_OnClicked(object sender, System.EventArgs e)
        {
            var isRegistered = await _newAppointmentViewModel.Send();

            if (!isRegistered) return;
            
            // Looked up before popping so the message can still reach that page after this one
            // leaves the stack.
            var lastPage = Navigation
                .NavigationStack
                .LastOrDefault(x => x is PatientTabbedView) as PatientTabbedView;
            
            // ToList copies the stack because RemovePage changes it during the loop; only the
            // first patient list found is removed.
            foreach (var view in Navigation.NavigationStack.ToList())
            {
                if (_popPatientList && view is PatientsView.PatientsListView)
                {
                    Navigation.RemovePage(view);
                    break;
                }
            }
            
            await Navigation.PopAsync();

            var message = _newAppointmentViewModel.ApiResult;
                
            lastPage?.SetMessage(message);
        }
    }
}
