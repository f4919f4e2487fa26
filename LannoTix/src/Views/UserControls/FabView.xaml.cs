/*
 * Wraps a tappable element in a grid and re-raises its tap as the Tapped event.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FabView : Grid
    {
        public FabView()
        {
            InitializeComponent();
        }

        private void Fab_OnTapped(object sender, EventArgs e)
        {
            // The inner sender is passed through unchanged, so handlers receive the tapped child,
            // not this FabView.
            Tapped?.Invoke(sender, e);
        }

        public event EventHandler Tapped;
    }
}
