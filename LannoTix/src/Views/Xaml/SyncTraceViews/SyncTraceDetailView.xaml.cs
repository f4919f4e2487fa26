/*
 * Shows one SyncTrace as a page, binding its fields for the XAML and titling the page with its
 * sync type.
 */
using LannoTix.Models.Sync;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.SyncTraceViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncTraceDetailView : ContentPage
    {
        public SyncTraceDetailView(SyncTrace syncTrace)
        {
            BindingContext = syncTrace;
            InitializeComponent();
            // A null trace throws here, so callers must pass one.
            Title = syncTrace.SyncType.ToString();
        }
    }
}
