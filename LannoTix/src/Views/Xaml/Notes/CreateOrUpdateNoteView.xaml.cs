/*
 * A Xamarin.Forms page for creating, editing or deleting a note, working through the view model
 * its XAML sets as BindingContext. The constructor used picks the mode: a patient id, an existing
 * note id with an appointment flag, or a date and physician preset for an agenda entry. On its
 * first appearance the page has the view model load data. Its buttons share one lock so only one
 * tap action runs at a time, and a successful send or delete closes the page.
 */
using System;
using System.CodeDom.Compiler;
using LannoTix.ViewModels.Notes;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Notes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateOrUpdateNoteView : ContentPage
    {
        private readonly int _noteId;
        private readonly bool _isAppointment;
        private readonly int _patientId;
        private readonly CreateOrUpdateNoteViewModel _createOrUpdateNoteViewModel;
        
        /// <summary>
        /// OnAppearing can run again each time the page becomes visible, so this flag keeps loading
        /// to the first time only.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Shared by all three button handlers, so taps are ignored while any of them is still
        /// awaiting.
        /// </summary>
        private bool _isLock;
        
        public CreateOrUpdateNoteView()
        {
            InitializeComponent();

            // The other constructors chain here, so this field is set before they use it.
            _createOrUpdateNoteViewModel = (CreateOrUpdateNoteViewModel)BindingContext;
        }

        public CreateOrUpdateNoteView(int patientId) : this()
        {
            _patientId = patientId;
        }

        public CreateOrUpdateNoteView(int noteId, bool isAppointment) : this()
        {
            _noteId = noteId;
            _isAppointment = isAppointment;
        }

        public CreateOrUpdateNoteView(DateTime date, string physicianId) : this()
        {
            // Set at construction; OnAppearing then calls Initialize with patient id 0, since no
            // id was given.
            _createOrUpdateNoteViewModel.Date = date;
            _createOrUpdateNoteViewModel.ShowInAgenda = true;
            _createOrUpdateNoteViewModel.PhysicianId = physicianId;
        }

        protected override async void OnAppearing()
        {
            if (_isInitialized)
            {
                return;
            }
            
            _isInitialized = true;

            // An id above zero means edit mode; for example, the patient constructor leaves it 0,
            // so Initialize is used.
            if (_noteId > 0)
            {
                await _createOrUpdateNoteViewModel.InitializeNote(_noteId, _isAppointment);
            }
            else
            {
                await _createOrUpdateNoteViewModel.Initialize(_patientId);
            }
            
            base.OnAppearing();
        }

        private async void BackButton_OnClicked(object sender, EventArgs e)
        {
            if (_isLock)
            {
                return;
            }

            _isLock = true;

            await AnimationHelper.TapButtonAnimation(sender);

            await Navigation.PopAsync();

            _isLock = false;
        }

        private async void SendButton_OnClicked(object sender, EventArgs e)
        {
            if (_isLock)
            {
                return;
            }
            
            _isLock = true;
            
            await AnimationHelper.TapButtonAnimation(sender);

            // The page stays open when Send reports failure, and the lock is released so the user
            // can try again.
            if (await _createOrUpdateNoteViewModel.Send())
            {
                await Navigation.PopAsync();
            }

            _isLock = false;
        }

        private async void DeleteButton_OnClicked(object sender, EventArgs e)
        {
            if (_isLock)
            {
                return;
            }
            
            _isLock = true;

            await AnimationHelper.TapButtonAnimation(sender);

            if (await _createOrUpdateNoteViewModel.Delete())
            {
                await Navigation.PopAsync();
            }

            _isLock = false;
        }
    }
}
