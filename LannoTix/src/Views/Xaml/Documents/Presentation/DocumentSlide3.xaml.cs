/*
 * A compiled-XAML Grid slide that loads its markup, then points its Image at a bundled picture
 * file.
 */
using FFImageLoading.Forms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Documents.Presentation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentSlide3 : Grid
    {
        public DocumentSlide3()
        {
            InitializeComponent();

            // This must follow InitializeComponent, which creates the Image element assigned here.
            Image.Source = Extensions.LocalImageSource.FromFile("Document_Slider_2.jpg");
        }
    }
}
