/*
 * Grid-based XAML slide that re-raises its button's click as the NextTapped event, with the slide
 * itself as sender.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Documents.Presentation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentSlide1 : Grid
	{
        public event EventHandler NextTapped;

        public DocumentSlide1()
		{
			InitializeComponent ();
		}

        void Button_OnClicked(object nextTapped, EventArgs eventInfo)
        {
            // With no subscribers nothing is raised; the click's EventArgs are passed on
            // unchanged.
            NextTapped?.Invoke(this, eventInfo);
        }
    }
}
