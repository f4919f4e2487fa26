/*
 * Base view model with bindable busy, refresh and progress flags, each raising a change only when
 * its value really changes. It also holds a MessageBoxViewModel for user messages. Two helpers are
 * protected: one waits on a per-instance semaphore and checks connectivity before work, the other
 * turns a failed web service result into a message.
 */
using LannoTix.Interfaces.WebServices;
using Mobile.Core.Models.Api;
using Mobile.Core.Views;
using Plugin.Connectivity.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace LannoTix.ViewModels
{
    public class ViewModelBase : PropertyNotification
    {
        public MessageBoxViewModel MessageBox { get; } = new MessageBoxViewModel();
        /// <summary>
        /// One per instance, with a count of 1. Only VerificationAndLock waits on it in this class.
        /// </summary>
        protected readonly SemaphoreSlim ValidationSemaphore = new SemaphoreSlim(1);

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        public string BusyMessage
        {
            get => _busyMessage;
            set
            {
                if (string.Equals(_busyMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _busyMessage = value;
                RaisePropertyChanged();
            }
        }

        protected void ShowProgressBar(bool workInProgress)
        {
            // Always change the UI On Main Thread
            App.InvokeOnMainThread(() => WorkInProgress = workInProgress);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                // Compares through the getter, which reads the same field.
                if (IsRefreshing == value)
                {
                    return;
                }

                _isRefreshing = value;
                RaisePropertyChanged();
            }
        }

        public bool WorkInProgress
        {
            get => _workInProgress;
            set
            {
                if (_workInProgress == value)
                {
                    return;
                }

                _workInProgress = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Waits on ValidationSemaphore and, when online, sets IsBusy and returns true. When
        /// offline it shows an info message and returns false. The semaphore stays taken on both
        /// paths, and releasing it and clearing IsBusy is left to the caller.
        /// </summary>
        protected async Task<bool> VerificationAndLock()
        {
            await ValidationSemaphore.WaitAsync();

            if (!MobileUnity.Resolve<IConnectivity>().IsConnected)
            {
                MessageBox.SetMessage(MessageType.Info, "Connectez vous à internet", false);
                return false;
            }

            IsBusy = true;
            return true;
        }

        /// <summary>
        /// Returns true with no message on success. Otherwise it passes the whole service to
        /// MessageBox.SetMessage to show its error, and returns false.
        /// </summary>
        protected bool SetMessageAndReturn(IWebServiceBase restService)
        {
            if (restService.IsSuccess)
            {
                return true;
            }

            MessageBox.SetMessage(restService);
            return false;
        }

        private bool _isBusy;
        private string _busyMessage;
        
        /// <summary>
        /// Volatile, so a write on one thread is seen by reads on other threads without a lock.
        /// </summary>
        private volatile bool _isRefreshing;
        private bool _workInProgress;
        
    }
}
