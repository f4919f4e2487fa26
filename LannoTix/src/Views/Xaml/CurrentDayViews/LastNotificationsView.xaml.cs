/*
 * Loads notifications from NotificationRepository, PageSize at a time, into an UpdatableList that
 * the CustomList displays. Each appearance reloads from the start and replaces the list, while
 * reaching the list's trigger item loads the next page, skipping as many rows as are already held.
 */
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Models.Db;
using LannoTix.Models.Ui;
using LannoTix.Repositories;
using LannoTix.Views.PagesBase;
using Mobile.Core.Helpers;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.CurrentDayViews
{
    /// <summary>
    /// The current physician's notifications, newest first, read from the local cache by pages of
    /// 30 as the list scrolls.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastNotificationsView : ContentPageBase
    {
        private const int PageSize = 30;
        private readonly NotificationRepository _notificationRepository = MobileUnity.Resolve<NotificationRepository>();
        private readonly UpdatableList<NotificationModel> _notifications = new UpdatableList<NotificationModel>(10);

        public LastNotificationsView()
        {
            InitializeComponent();
            List.DisableSelection();
            List.ItemSource = _notifications;
            // The skip is the number of items already held, so the second request skips 30.
            List.LoadMoreItems += async () => await Load(_notifications.Count);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await Load(0);
        }

        private async Task Load(int skip)
        {
            _notifications.IsLoading = true;
            try
            {
                var notifications = (await _notificationRepository.All(PageSize, skip)).ToList();
                // A short page ends the paging; with exactly 30 rows the first page is full, and
                // the next request returns 0 rows and sets NoMoreData.
                _notifications.NoMoreData = notifications.Count < PageSize;
                if (skip == 0)
                {
                    _notifications.SetList(notifications);
                }
                else
                {
                    _notifications.AddRange(notifications);
                }
            }
            finally
            {
                // Reset in finally, so a failed read does not leave IsLoading set, which would
                // stop CustomList from asking for more.
                _notifications.IsLoading = false;
            }
        }
    }
}
