/*
 * Code-behind for a XAML view, compiled at build time, that builds its markup when constructed.
 */
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Documents.Presentation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentSlide4
    {
        public DocumentSlide4()
        {
            // Builds the elements declared in the XAML markup for this view.
            InitializeComponent();
        }
    }
}
