using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppWpf : Application
    {
    }
}
