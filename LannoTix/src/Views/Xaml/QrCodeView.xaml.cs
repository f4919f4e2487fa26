/*
 * Lists a QR code for the physician's booking page and one for each office, and raises screen
 * brightness while the page is visible. The panel is rebuilt whenever the view model raises a
 * HasCodes change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.ViewModels;
using LannoTix.Views.UserControls;

namespace LannoTix.Views.Xaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrCodeView
    {
        private readonly QrCodeViewModel _qrCodeViewModel;
        private readonly IDeviceApi _deviceApi;
        private float _oldBrightness;

        public QrCodeView()
        {
            _deviceApi = MobileUnity.Resolve<IDeviceApi>();
            InitializeComponent();
            // BindingContext is set by InitializeComponent, so this cast must come after it. A
            // context of another type would throw here.
            _qrCodeViewModel = (QrCodeViewModel)BindingContext;
            _qrCodeViewModel.PropertyChanged += QrCodeViewModel_PropertyChanged;
        }

        protected override async void OnAppearing()
        {
            // The value returned by SetBrightness is kept so that OnDisappearing can restore it.
            _oldBrightness = _deviceApi.SetBrightness(1.0f);
            await _qrCodeViewModel.Initialize();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            _deviceApi.SetBrightness(_oldBrightness);
            base.OnDisappearing();
        }

        private void QrCodeViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(QrCodeViewModel.HasCodes))
            {
                SetQrCodes();
            }
        }

        private void SetQrCodes()
        {
            // Clearing first stops repeated HasCodes notifications from stacking duplicate items.
            // If there are no codes or Office is null, the panel stays empty.
            QrCodesPanel.Children.Clear();

            var officePhysicians = _qrCodeViewModel.Office;
            if (_qrCodeViewModel.HasCodes == false || officePhysicians == null)
            {
                return;
            }

            var officePhysician = officePhysicians.GetCurrent();
            var seoName = officePhysician.SeoName;
            if (string.IsNullOrEmpty(seoName) == false)
            {
                var url = "https://booking.example/k/" + seoName;
                var message = "Bonjour. Voici le lien pour prendre rdv sur mon profil " + url + " " + officePhysician.FirstName + " " + officePhysician.LastName;
                QrCodesPanel.Children.Add(new QrCodeItemView("QRCode du praticien", url, message));
            }

            if (officePhysicians.AllOffices?.Any() == true)
            {
                foreach (var office in officePhysicians.AllOffices)
                {
                    var url = $"https://booking.example/cab/{office.Id}";
                    var message = "Bonjour. Voici le lien pour prendre rdv au cabinet " + url + " " + office.Name + " " + officePhysician.FirstName + " " + officePhysician.LastName;
                    QrCodesPanel.Children.Add(new QrCodeItemView("Cabinet : " + office.Name, url, message));
                }
            }
         }
    }
}
