/*
 * Lets an IHaveAttachments view model gain photos picked from the library or taken with the
 * camera. PickPhoto and TakePhoto both first await CheckOrAskForPermission, which checks the
 * Photos permission and requests it when it is not granted. If it is granted, the chosen
 * FileResult goes to the view model's AddAttachment. If it is refused, an alert is shown and then
 * the app settings are opened. ToLocalFileData separately copies a FileResult into the cache
 * directory and describes that copy as LocalFileData.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LannoTix.Interfaces.Views;
using LannoTix.Models.Local;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LannoTix.Extensions
{
    /// <summary>
    /// Interfaces IHaveAttachments Extensions
    /// </summary>
    public static class IHaveAttachmentsExtensions
    {
        public static async Task<LocalFileData> ToLocalFileData(this FileResult photo)
        {
            // The cached copy keeps the photo's own name, so two photos with the same name share
            // one cache file.
            var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

            if (!Path.HasExtension(newFile))
            {
                newFile = newFile + "." + Path.GetExtension(photo.FileName);
            }
            using (var stream = await photo.OpenReadAsync())
            {
                // File.Create truncates any existing cached copy, so a shorter photo written over
                // a longer cached one leaves no old tail.
                using (var newStream = File.Create(newFile))
                {
                    await stream.CopyToAsync(newStream);
                }
            }

            // The result carries the bare file name plus the full cached path.
            return new LocalFileData(Path.GetFileName(newFile), newFile);
        }

        private static async Task<bool> CheckOrAskForPermission()
        {
            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Photos>();
            await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            // Only the Photos permission is requested here, and only when its current status is
            // not Granted.
            if (cameraStatus != PermissionStatus.Granted)
            {
                cameraStatus = await Permissions.RequestAsync<Permissions.Photos>();
            }

            // Any status other than Granted, including a limited or restricted one, counts as
            // refused.
            return cameraStatus == PermissionStatus.Granted;
        }

        public static async Task PickPhoto(this IHaveAttachments vm)
        {
            if (await CheckOrAskForPermission())
            {
                var photo = await MediaPicker.PickPhotoAsync();
                // A null result means nothing was chosen, so no attachment is added and no alert
                // is shown.
                if (photo == null)
                {
                    return;
                }

                await vm.AddAttachment(photo);
            }
            else
            {
                // The alert is awaited before the settings open, so the user reads the reason
                // first.
                await Application.Current.MainPage.DisplayAlert("Permission refusé", "Impossible de sélectionner des photos.", "OK");
                Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
            }
        }

        public static async Task TakePhoto(this IHaveAttachments vm)
        {
            // Capturing uses the same Photos permission check as picking.
            if (await CheckOrAskForPermission())
            {
                var photo = await MediaPicker.CapturePhotoAsync();
                if (photo == null)
                {
                    return;
                }

                await vm.AddAttachment(photo);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Permission refusé", "Impossible de prendre des photos.", "OK");
                Plugin.Permissions.CrossPermissions.Current.OpenAppSettings();
            }
        }
    }
}
