// Stand-in for Plugin.Messaging (CrossMessaging): a phone call is handed to the device, which the host prints.
using System;
using Plugin.Messaging.Abstractions;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new HostMessaging();

        /// <summary>Host knob: whether the device can place calls.</summary>
        public static bool CanMakePhoneCall { get; set; } = true;

        private class HostMessaging : IMessaging, IPhoneCallTask
        {
            public IPhoneCallTask PhoneDialer => this;

            public bool CanMakePhoneCall => CrossMessaging.CanMakePhoneCall;

            public void MakePhoneCall(string number, string name = null)
            {
                Console.WriteLine($"[device] call {number}" + (name == null ? "" : $" ({name})"));
            }
        }
    }
}

namespace Plugin.Messaging.Abstractions
{
    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }
    }

    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }

        void MakePhoneCall(string number, string name = null);
    }
}
