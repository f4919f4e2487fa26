/*
 * Control template whose content is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplateBase : ControlTemplate
    {
        public TemplateBase()
        {
            // Builds the template's content from the XAML half of this class.
            InitializeComponent();
        }
    }
}
