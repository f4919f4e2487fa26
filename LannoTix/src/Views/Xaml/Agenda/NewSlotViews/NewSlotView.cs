/*
 * A modal page for adding an agenda slot: it hands its date and user id to the view model from its
 * binding context when shown, and closes after a successful add or on the close button.
 */
namespace LannoTix.Views.Xaml.Agenda.NewSlotViews
{
    using System;
    using LannoTix.Views.PagesBase;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSlotView : ContentPageBase
    {
        private readonly DateTime _dateTime;

        private readonly ViewModels.Agenda.NewSlotViewModel _newSlotViewModel;
        /// <summary>
        /// Set while a button handler awaits, so further taps are ignored until the add or close
        /// finishes.
        /// </summary>
        private bool _isLock;
        private readonly string _userId;

        public NewSlotView(DateTime dateTime, string userId)
        {
            _userId = userId;
            _dateTime = dateTime;
            InitializeComponent();

            // The binding context is read only after InitializeComponent has run.
            _newSlotViewModel = (ViewModels.Agenda.NewSlotViewModel)BindingContext;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _newSlotViewModel.Initialize(_dateTime, _userId);
        }

        async void Add_OnClicked(object sender, EventArgs e)
        {
            if (_isLock)
            {
                return;
            }

            _isLock = true;
            // When AddSlot returns false the page stays open and the lock is released, so the user
            // can try again.
            if (await _newSlotViewModel.AddSlot())
            {
                await Navigation.PopModalAsync();
            }
            _isLock = false;
        }

        async void CloseButton_OnClicked(object sender, EventArgs e)
        {
            if (_isLock)
            {
                return;
            }

            _isLock = true;
            await Navigation.PopModalAsync();
            _isLock = false;
        }
    }
}
