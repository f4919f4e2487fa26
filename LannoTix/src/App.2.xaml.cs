/*
 * Sets up the Xamarin.Forms application class. Its constructor does only one thing: it saves
 * language parameters through LanguageHelper. OnStart just calls the base lifecycle handler.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.ViewModels;
using Mobile.Forms.Core.Views;
using Mobile.Forms.Core;
using LannoTix.Views.UserControls;
using LannoTix.Views.Xaml;
using LannoTix.DataObjectModel;
using TorvoroMobileSwissAppointment.MSAPIService;
using TorvoroMobileSwissAppointment.Helpers;
using LannoTix.Views;
using TorvoroMobileSwissAppointment.Services;
using Mobile.Forms.Core.Views.MarkupExtensions;
using TorvoroMobileSwissAppointment.Appointments;
using TorvoroMobileSwissAppointment.VLC;
using System.Net.Http;
using TorvoroMobileSwissAppointment.DAO;

namespace LannoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        public App(IDeviceInfo device, ISmsService smsService, IDependencyService dependencyService, IUserRestrictionService userRestrictionService)
        {
            // This runs each time an App instance is constructed, so the language parameters are
            // saved again for every new application object.
            LanguageHelper.saveLanguageParameters();
        }
        /// <summary>
        /// Xamarin.Forms calls this when the app starts, and it adds nothing beyond the base
        /// behaviour.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
        }
    }
}
