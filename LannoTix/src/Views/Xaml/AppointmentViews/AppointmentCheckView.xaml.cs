/*
 * Styles one appointment-check row from an AppointmentCheckDTO binding context and lets the user
 * toggle one boolean on that DTO by tapping. OnBindingContextChanged picks colours, a type icon
 * and a label from the DTO's Reason. The tap handler flips the matching flag and redraws the check
 * icon. Only HasEmptySlotWithAsset uses KeepAssets; every other reason uses DontAdd.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AwesomeChar = Mobile.Core.Views.AwesomeV5.AwesomeCharV5;

using Mobile.Forms.Core.Views.Utils;
using LannoTix.Models.Dto;

namespace LannoTix.Views.Xaml.AppointmentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentCheckView : Grid
    {
        public AppointmentCheckView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A binding context that is not an AppointmentCheckDTO, including null, leaves the current
        /// visuals unchanged. The base method still runs after any styling.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (BindingContext is AppointmentCheckDTO vm)
            {
                switch (vm.Reason)
                {
                    // This is the only reason that shows and toggles KeepAssets rather than
                    // DontAdd, so it sets its own icon and label instead of calling
                    // DontAddAppointmentSettings.
                    case CheckError.HasEmptySlotWithAsset:
                        IconBox.BackgroundColor = Color.FromHex("#7B1FA2");
                        MessageBox.BackgroundColor = Color.FromHex("#8E24AA");
                        TypeIcon.Icon = AwesomeChar.UserSlash;
                        CheckLabel.Text = "Garder les réservations";
                        // The check icon mirrors the DTO's current value, so a row rebound to an
                        // already-toggled DTO shows its saved state.
                        CheckIcon.Icon = vm.KeepAssets ? AwesomeChar.CheckSquare : AwesomeChar.Square;
                        break;
                    case CheckError.HasAppointmentToBeConfirmed:
                        IconBox.BackgroundColor = Color.FromHex("#42A5F5");
                        MessageBox.BackgroundColor = Color.FromHex("#64B5F6");
                        DontAddAppointmentSettings(vm);
                        break;
                    case CheckError.HasPrivate:
                        IconBox.BackgroundColor = Color.FromHex("#4CAF50");
                        MessageBox.BackgroundColor = Color.FromHex("#66BB6A");
                        DontAddAppointmentSettings(vm);
                        break;
                    case CheckError.HasPrivateToBeConfirmed:
                        IconBox.BackgroundColor = Color.FromHex("#66BB6A");
                        MessageBox.BackgroundColor = Color.FromHex("#81C784");
                        DontAddAppointmentSettings(vm);
                        break;
                    case CheckError.NoSlotAvailable:
                        IconBox.BackgroundColor = Color.FromHex("#F57C00");   //Orange 700
                        MessageBox.BackgroundColor = Color.FromHex("#FB8C00");//Orange 600
                        DontAddAppointmentSettings(vm);
                        break;
                    case CheckError.Holiday:
                        IconBox.BackgroundColor = Color.FromHex("#9E9E9E");   //Gray 500
                        MessageBox.BackgroundColor = Color.FromHex("#BDBDBD");//Gray 400
                        DontAddAppointmentSettings(vm);
                        break;
                    default:
                        IconBox.BackgroundColor = Color.FromHex("#2196F3");   //Blue 500
                        MessageBox.BackgroundColor = Color.FromHex("#42A5F5");//Blue 400
                        DontAddAppointmentSettings(vm);
                        break;
                }
            }

            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Shared by every reason except HasEmptySlotWithAsset, including the default case. The
        /// label text depends on IsWeekAssignation, and the check icon reflects DontAdd.
        /// </summary>
        private void DontAddAppointmentSettings(AppointmentCheckDTO vm)
        {
            TypeIcon.Icon = AwesomeChar.CalendarTimes;
            CheckLabel.Text = vm.IsWeekAssignation ? "Ne pas mettre de disponibilités" : "Ne pas mettre le rendez vous";
            CheckIcon.Icon = vm.DontAdd ? AwesomeChar.CheckSquare : AwesomeChar.Square;
        }

        /// <summary>
        /// This is an async void event handler. Taps are ignored unless the context is an
        /// AppointmentCheckDTO. The flag only flips after the tap animation finishes.
        /// </summary>
        private async void TapGestureRecognizer_OnTapped(object sender,EventArgs e)
        {
            var context = this.BindingContext;
            if (!(context is AppointmentCheckDTO vm))
                return;

            await AnimationHelper.TapButtonAnimation(sender);

            // The branches mirror the split in OnBindingContextChanged, so the flag being toggled
            // is the one the icon shows. For example, KeepAssets false becomes true and the icon
            // becomes CheckSquare.
            switch (vm.Reason)
            {
                case CheckError.HasEmptySlotWithAsset:
                    vm.KeepAssets = !vm.KeepAssets;
                    CheckIcon.Icon = vm.KeepAssets ? AwesomeChar.CheckSquare : AwesomeChar.Square;
                    break;
                default:
                    vm.DontAdd = !vm.DontAdd;
                    CheckIcon.Icon = vm.DontAdd ? AwesomeChar.CheckSquare : AwesomeChar.Square;
                    break;
            }
        }
    }
}
