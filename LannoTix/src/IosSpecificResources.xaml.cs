/*
 * Code-behind for a compiled XAML resource dictionary; the constructor loads its XAML-defined
 * resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IosSpecificResources : ResourceDictionary
    {
        public IosSpecificResources()
        {
            InitializeComponent();
        }
    }
}
