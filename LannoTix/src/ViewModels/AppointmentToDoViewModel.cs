/*
 * Loads the on-hold appointments for a to-do page. Initialize first shows what the repository's
 * OnHold query returns, then runs a server refresh; when the repository's Refresh call succeeds,
 * it queries OnHold again and replaces the list. Both RefreshCommand and Refresh lead into
 * RefreshAsync, which the IsRefreshing flag and a single-slot semaphore limit to one run at a
 * time. List assignments go through App.InvokeOnMainThread, so bound views are updated from the
 * main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LannoTix.Interfaces.Views;
using LannoTix.Repositories;
using Xamarin.Forms;

namespace LannoTix.ViewModels
{
    public class AppointmentToDoViewModel : PageViewModelBase, IHaveRefreshCommand
    {
        /// <summary>
        /// Single-slot gate, so callers that pass the IsRefreshing check at the same moment still
        /// run the refresh body one after another.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1);

        private readonly AppointmentRepository _appointmentRepository =
            Mobile.Core.Helpers.MobileUnity.Resolve<AppointmentRepository>();

        private List<Models.Appointment> _appointmentsToDo;

        #region Public members

        public List<Models.Appointment> AppointmentsToDo
        {
            get => _appointmentsToDo;
            set
            {
                if (Equals(AppointmentsToDo, value)) return;
                _appointmentsToDo = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A new Command is built on every read; it awaits RefreshAsync directly, whereas Refresh
        /// moves the same work onto the thread pool.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => { await RefreshAsync(); });

        public async Task Initialize()
        {
            await Task.Run(async () =>
            {
                await GetCachedAppointments();

                await RefreshAsync();
            });
        }

        #endregion

        #region Private methods

        private async Task GetCachedAppointments()
        {
            var appointmentsToDo = await _appointmentRepository.OnHold();

            App.InvokeOnMainThread(() => AppointmentsToDo = appointmentsToDo.ToList());
        }

        public async Task Refresh()
        {
            await Task.Run(RefreshAsync);
        }

        private async Task RefreshAsync()
        {
            // A call that arrives while a refresh is running returns at once instead of queueing
            // another refresh.
            if (IsRefreshing)
                return;
            await _refreshSemaphore.WaitAsync();

            IsRefreshing = true;
            ShowProgressBar(true);

            try
            {
                // When offline, the cached list stays as loaded, and the finally block still hides
                // the progress bar and releases the semaphore.
                if (!Mobile.Core.Helpers.MobileUnity.Resolve<Plugin.Connectivity.Abstractions.IConnectivity>().IsConnected)
                    return;

                await RefreshAppointments();
            }
            finally
            {
                ShowProgressBar(false);

                IsRefreshing = false;
                _refreshSemaphore.Release();
            }
        }

        private async Task RefreshAppointments()
        {
            var request = await _appointmentRepository.Refresh();
            // A failed server refresh leaves the displayed list untouched.
            if (!request.IsSuccess)
                return;

            var appToDo = await _appointmentRepository.OnHold();

            App.InvokeOnMainThread(() => AppointmentsToDo = appToDo.ToList());
        }

        #endregion
    }
}
