/*
 * Page code-behind: picking a list row opens a detail page for that SyncTrace and then deselects
 * the row, and the button asks the bound SyncTraceListViewModel to clean.
 */
using LannoTix.Models.Sync;
using LannoTix.ViewModels.Sync;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.SyncTraceViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncTraceListView : ContentPage
    {
        public SyncTraceListView()
        {
            InitializeComponent();

            ListView.ItemSelected += async (o, args) =>
                await ListViewOnItemSelected(o, args);
        }

        private async System.Threading.Tasks.Task ListViewOnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises ItemSelected again with a null item, and
            // returning here stops that second call from navigating.
            if (e.SelectedItem == null)
                return;

            var item = e.SelectedItem as SyncTrace;


            await Navigation.PushAsync(new SyncTraceDetailView(item));

            ((ListView)sender).SelectedItem = null;
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            (BindingContext as SyncTraceListViewModel).Clean();
        }
    }
}
