/*
 * Shows a tabbed patient screen whose bindings, patient list tab and toolbar all share one
 * PatientsViewModel created in the constructor. The model becomes the page's binding context, is
 * passed to the list tab, and is initialized each time the page appears; a "Nouveau" toolbar item
 * opens PatientEditView.
 */
using System;
using LannoTix.ViewModels.Patients;
using LannoTix.Views.PagesBase;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.PatientsView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientsTabbedView : TabbedPage
    {
        #region Private Properties

        private readonly PatientsViewModel _patientsViewModel;

        #endregion

        #region Constructor

        public PatientsTabbedView()
        {
            // Setting BindingContext before InitializeComponent lets the XAML elements pick up
            // this model as they are created.
            _patientsViewModel = new PatientsViewModel();
            BindingContext = _patientsViewModel;
            InitializeComponent();
            // PatientsListView is assigned by InitializeComponent, so this call must come after
            // it.
            PatientsListView.SetViewModel(_patientsViewModel);
            AddToolBar();
            MobileUnity.Resolve<ITracker>().Send("App", "Patients list");
        }

        #endregion

        #region Private Method

        private void AddToolBar()
        {
            ToolbarItems.Add(new ToolbarRefresh(_patientsViewModel));

            var addToolbarItem = new ToolbarItem
            {
                Text = "Nouveau",
                Order = ToolbarItemOrder.Secondary
            };

            // Each platform takes its icon in a different form; any other platform gets the item
            // without an icon.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    addToolbarItem.Icon = "ic_fa_plus";
                    break;
                case Device.Android:
                    addToolbarItem.Icon = "ic_fa_plus.png";
                    break;
                case Device.UWP:
                    addToolbarItem.Icon = "Assets/Icons/ic_fa_plus.png";
                    break;
            }

            addToolbarItem.Clicked += AddPatientOnClicked;

            ToolbarItems.Add(addToolbarItem);
        }

        private async void AddPatientOnClicked(object sender, EventArgs eventArgs)
        {
            await Navigation.PushAsync(new PatientEditView());
        }

        #endregion

        #region Override Method

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including the return from a pushed page such as
            // PatientEditView.
            await _patientsViewModel.Initialize();
        }

        #endregion
    }
}
