/*
 * A presentation slide laid out as a grid; it loads its compiled XAML, then sets its image from a
 * file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.Views.UserControls;
using LannoTix.Extensions;

namespace LannoTix.Views.Xaml.Documents.Presentation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentSlide2 : Grid
    {
        public DocumentSlide2()
        {
            InitializeComponent();

            // This must follow InitializeComponent, because the XAML-named Page2Image field is
            // only assigned there.
            Page2Image.Source = LocalImageSource.FromFile("Document_Slider_1.jpg");
        }
    }
}
