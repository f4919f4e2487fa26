/*
 * Wraps one stored physician file for display and manages its copy on the device: finding it,
 * downloading it, previewing it and deleting it. Lookup checks the path saved on the record first,
 * then the path the download would generate, and each hit sets IsLocal and LocalPath through
 * SetLocalPath. Download and DeleteLocal write the result back to the document repository, so the
 * saved path follows the file on disk. Services are resolved lazily on first use. The file service
 * field is static, so it is shared by every instance.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using LannoTix.Interfaces;
using LannoTix.Models.Db;
using LannoTix.Repositories;
using LannoTix.WebServices;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace LannoTix.ViewModels.Documents
{
    public class FileViewModel : ViewModelBase
    {
        private static IFileService _fileService;
        private IFileService FileService => _fileService ?? (_fileService = MobileUnity.Resolve<IFileService>());

        private IDownloadService _downloadService;
        private IDownloadService DownloadService => _downloadService ?? (_downloadService = MobileUnity.Resolve<IDownloadService>());

        private DocumentRepository _documentRepository;
        private DocumentRepository DocumentRepository => _documentRepository ?? (_documentRepository = MobileUnity.Resolve<DocumentRepository>());

        public PhysicianFile File { get; }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;

                _title = value;
                RaisePropertyChanged();
            }
        }

        private string _subTitle;
        public string SubTitle
        {
            get => _subTitle;
            set
            {
                if (string.Equals(_subTitle, value, StringComparison.Ordinal))
                    return;

                _subTitle = value;
                RaisePropertyChanged();
            }
        }

        private string _information;
        public string Information
        {
            get => _information;
            set
            {
                if (string.Equals(_information, value, StringComparison.Ordinal))
                    return;

                _information = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Only true once the image file is on the device, which is why the IsLocal setter also
        /// raises a change for this property.
        /// </summary>
        public bool ShowPicture => File.FileType == FileType.Image && IsLocal;

        private bool _isWorking;
        public bool IsWorking
        {
            get => _isWorking;
            set
            {
                if (_isWorking == value)
                    return;
                _isWorking = value;
                RaisePropertyChanged();
            }
        }

        private bool _isLocal;
        public bool IsLocal
        {
            get => _isLocal;
            set
            {
                if (_isLocal == value)
                    return;

                _isLocal = value;
                RaisePropertyChanged(nameof(ShowPicture));
                RaisePropertyChanged(nameof(IsLocal));
            }
        }

        private string _localPath;
        public string LocalPath
        {
            get => _localPath;
            set
            {
                if (string.Equals(_localPath, value, StringComparison.Ordinal))
                    return;

                _localPath = value;
                RaisePropertyChanged();
            }
        }

        private bool _isSelecting;
        public bool IsSelecting
        {
            get => _isSelecting;
            set
            {
                if (_isSelecting == value)
                    return;

                _isSelecting = value;
                RaisePropertyChanged();
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                RaisePropertyChanged();
            }
        }

        public FileViewModel(PhysicianFile file)
        {
            File = file;
            Title = file.Title;
            SubTitle = file.FileName;
            // TryGetLocalPath already sets IsLocal and LocalPath when it finds the file; these
            // assignments also cover the miss, leaving IsLocal false and LocalPath null.
            IsLocal = TryGetLocalPath(out var path);
            LocalPath = path;
        }

        public Task UpdateLocal(string path)
        {
            // Persists the path on the stored record only; File.LocalPath on this instance is not
            // changed here.
            return DocumentRepository.UpdateFileInfo(File.Id, path);
        }

        public async Task VisualizeOrDownload()
        {
            if (TryGetLocalPath(out var path))
            {
                // The file may have been found at the generated path instead of the saved one, so
                // the record is updated before the preview opens.
                if (File.LocalPath != path)
                {
                    await UpdateLocal(path);
                }

                FileService.PreviewFile(File.FileName, path);
            }
            else
            {
                await Download();
            }
        }

        /// <summary>
        /// Besides answering, a hit changes this view model's state by marking it local and storing
        /// the path. Empty or missing paths fall through to the next check, and a file absent from
        /// both places gives null and false.
        /// </summary>
        public bool TryGetLocalPath(out string path)
        {
            if (!string.IsNullOrEmpty(File.LocalPath) && FileService.FileExists(File.LocalPath))
            {
                path = SetLocalPath(File.LocalPath);
                return true;
            }

            var finalPath = GenerateFinalPath();
            if (!string.IsNullOrEmpty(finalPath) && FileService.FileExists(finalPath))
            {
                path = SetLocalPath(finalPath);
                return true;
            }

            path = null;
            return false;
        }

        public async Task<bool> Download()
        {
            try
            {
                // Reset in the finally block, so the busy flag clears even when a permission
                // request or the download throws.
                IsWorking = true;

                // A storage permission is requested when not granted, and the method carries on
                // after the request whatever its result.
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) !=
                    PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                }

                var finalPath = GenerateFinalPath();
                // A file already at the generated path counts as success; the download service is
                // not called and the record is not updated.
                if (FileService.FileExists(finalPath))
                    return true;

                var url = DocumentWebService.FileUrl(File.Id);
                var success = await DownloadService.Download(File.Id, url, finalPath, File.FileName);
                if (success)
                {
                    // The record is saved before the in-memory state changes, and only a
                    // successful download reaches either.
                    await DocumentRepository.UpdateFileInfo(File.Id, finalPath);
                    SetLocalPath(finalPath);
                }

                return success;
            }
            finally
            {
                IsWorking = false;
            }
        }

        /// <summary>
        /// The id prefix keeps files with the same name apart: id 42 named "scan.pdf" becomes
        /// "42-scan.pdf" under "documents".
        /// </summary>
        private string GenerateFinalPath()
        {
            return FileService.GetFilePath("documents", $"{File.Id}-{File.FileName}");
        }

        public string SetLocalPath(string finalPath)
        {
            IsLocal = true;
            LocalPath = finalPath;
            return finalPath;
        }

        public async Task DeleteLocal()
        {
            // Deletes whichever copy the lookup finds, the saved path or the generated one.
            if (TryGetLocalPath(out var path))
            {
                FileService.Delete(path);
            }

            // The local state, the model and the stored record are cleared even when no file was
            // found.
            IsLocal = false;
            LocalPath = null;
            File.LocalPath = null;
            await DocumentRepository.UpdateFileInfo(File.Id, null);
        }
    }
}
