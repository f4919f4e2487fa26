using LannoTix.Services;
using Mobile.Core.Helpers;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.ViewModels
{
    /// <summary>
    /// Base of the page view models: follows the connectivity so the page template can show the
    /// offline banner.
    /// </summary>
    public class PageViewModelBase : ViewModelBase
    {
        private bool _isConnected;

        public PageViewModelBase()
        {
            _isConnected = MobileUnity.Resolve<IConnectivity>().IsConnected;
            // The weak relay does not keep this page's view model alive after the page is gone.
            WeakConnectivityService.ConnectivityChanged += OnConnectivityChanged;
        }

        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                if (_isConnected == value)
                {
                    return;
                }

                _isConnected = value;
                RaisePropertyChanged();
            }
        }

        protected virtual void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsConnected = e.IsConnected;
        }
    }
}
