/*
 * A second Xamarin.Forms application class whose parameterless constructor only saves language
 * parameters, the same step App takes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Mobile.Forms.Core.Views;
using Mobile.Forms.Core;
using LannoTix.Views.UserControls;
using LannoTix.Views.Xaml;
using LannoTix.DataObjectModel;

namespace LannoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppWpf : Xamarin.Forms.Application
    {
        public AppWpf()
        {
            // The name is fully qualified because this file does not import the Helpers namespace.
            TorvoroMobileSwissAppointment.Helpers.LanguageHelper.saveLanguageParameters();
        }
    }
}
