/*
 * Starts the Xamarin.Forms app for WPF: loads the XAML, registers web, date-time, tracker and
 * upload services in MobileUnity, then shows the login page.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using LannoTix.Helpers;
using LannoTix.ViewModels.Sync;
using LannoTix.Views.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppWpf : Application
	{
		public AppWpf ()
		{
			InitializeComponent();
			RegisterServices();

		    MainPage = new LoginView(null);
        }

		public static void RegisterServices()
		{
			App.RegisterWebServices();

			MobileUnity.RegisterType<IDateTimeService, DateTimeService>();

			//Register tracker services
			MobileUnity.RegisterType<ITracker, TrackerHelper>();

			// One instance is created here, so every resolve gets the same upload view model.
			MobileUnity.RegisterInstance(new UploadDataFilesViewModel());
		}
	}
}
