/*
 * Builds lists of ColorLabelViewModel entries for assets, sorted by Text, that show whether each
 * asset is also booked by other appointments in a time range. The overloads fetch the appointments
 * in the range from AppointmentRepository and drop the appointment being edited. AssetRepository
 * then loads each appointment's asset relations, and assets are matched to those relations by id.
 * The conflict flags come from the two status lists in AppointmentStatusExtension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Forms.Core.Helpers;
using LannoTix.Models;
using LannoTix.Models.Db;
using LannoTix.Repositories;
using LannoTix.ViewModels;

namespace LannoTix.Helpers
{
    internal static class AppointmentHelper
    {


        /// <summary>
        /// Loads this appointment's own assets first so they can be marked IsSelected, and uses the
        /// repository's assets without forcing a refresh.
        /// </summary>
        public static async Task<List<ColorLabelViewModel>> GetAllAssetsBooking(this Appointment appointment)
        {
            await MobileUnity.Resolve<AssetRepository>().FillAppointment(appointment);
            var otherAppointments = await MobileUnity.Resolve<AppointmentRepository>().AllInPeriod(appointment.StartDateTime,
                appointment.EndDateTime);
            // Removing the appointment itself stops it from counting as a conflict with its own
            // assets.
            otherAppointments.RemoveAll(x=>x.Id == appointment.Id);
            return await FillColorLabelViewModels(otherAppointments, false, appointment.Assets);
        }


        /// <summary>
        /// Forces an asset refresh and returns every non-null asset with no conflict or selection
        /// data.
        /// </summary>
        public static async Task<List<ColorLabelViewModel>> GetAllAssetsBooking()
        {
            return (await MobileUnity.Resolve<AssetRepository>().Refresh(true)).Where(x=>x!= null).Select(x => new ColorLabelViewModel(x)).OrderBy(x => x.Text).ToList();
        }

        public static async Task<List<ColorLabelViewModel>> GetAllAssetsBooking(DateTime date,int duration)
        {
            // Duration is in minutes, so 9:00 with 90 gives an end of 10:30.
            var end = date.AddMinutes(duration);
            var otherAppointments = await MobileUnity.Resolve<AppointmentRepository>().AllInPeriod(date, end);
            return await FillColorLabelViewModels(otherAppointments, true);
        }

        /// <summary>
        /// Covers only the assets already on appointment.Assets, which this method does not load;
        /// if Assets is null the whole chain yields null instead of a list.
        /// </summary>
        public static async Task<List<ColorLabelViewModel>> GetAssetsBookingForAppointment(Appointment appointment)
        {
            
            var otherAppointments = await MobileUnity.Resolve<AppointmentRepository>().AllInPeriod(appointment.StartDateTime,
                appointment.EndDateTime);
            otherAppointments.RemoveAll(x => x.Id == appointment.Id);
            await MobileUnity.Resolve<AssetRepository>().FillAppointments(otherAppointments);
            return appointment.Assets?.Where(x => x != null).Select(x =>
            {
                var appointments = otherAppointments.Where(y => y.Assets?.Any(z => z.AssetId == x.AssetId) ?? false).ToArray();
                return new ColorLabelViewModel(x.Asset)
                {
                    BookingConflicts = appointments.Any(),
                    IsConflictedConfirmed = appointments.Any(y=>AppointmentStatusExtension.AppointmentConfirmedStatuses.Contains(y.Status)),
                    ConflictsCount = appointments.Count(y => AppointmentStatusExtension.StatusesAppointmentTaken.Contains(y.Status))
                };

            }).OrderBy(x=>x.Text).ToList();
        }

        /// <summary>
        /// For each non-null asset, collects the other appointments whose relations hold its Id.
        /// BookingConflicts is set by any such appointment, IsConflictedConfirmed only by one in
        /// AppointmentConfirmedStatuses, and ConflictsCount counts those in
        /// StatusesAppointmentTaken, so a single ToBeConfirmed booking gives true, false and 1.
        /// </summary>
        private static async Task<List<ColorLabelViewModel>> FillColorLabelViewModels(List<Appointment> otherAppointments,bool forceRefresh,List<AppointmentAssetRelation>? currentAssets = null)
        {
            var assetRepository = MobileUnity.Resolve<AssetRepository>();
            await assetRepository.FillAppointments(otherAppointments);
            return (await assetRepository.Refresh(forceRefresh)).Where(x => x != null).Select(x =>
            {
                var appointments = otherAppointments.Where(y=>y.Assets?.Any(z=>z.AssetId == x.Id) ?? false).ToArray();
                return new ColorLabelViewModel(x)
                {
                    IsSelected = currentAssets?.Any(y=>y.AssetId == x.Id) ?? false,
                    BookingConflicts = appointments.Any(),
                    IsConflictedConfirmed = appointments.Any(y=>AppointmentStatusExtension.AppointmentConfirmedStatuses.Contains(y.Status)),
                    ConflictsCount = appointments.Count(y => AppointmentStatusExtension.StatusesAppointmentTaken.Contains(y.Status))
                };
            })?.OrderBy(x=>x.Text).ToList();
        }
    }
}
