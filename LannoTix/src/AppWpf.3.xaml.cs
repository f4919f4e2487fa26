using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace LannoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("AppWpf.xaml")]
    public partial class AppWpf : Application
    {
    }
}
