/*
 * Collects a new document for upload: an optional patient, document details and one picked file.
 * Sending moves the picked file into its own folder and adds an upload record to the local upload
 * repository; it does not send anything over the network itself. The two public send methods
 * differ only in the status the record is given, Pending or WaitingForNetwork.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Extensions;
using LannoTix.Interfaces.Views;
using LannoTix.Models.Db;
using LannoTix.Repositories;
using LannoTix.ViewModels.Patients;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Enums;
using Xamarin.Essentials;

namespace LannoTix.ViewModels.Documents
{
    public class NewDocumentViewModel : PageViewModelBase, IHaveAttachments, ICanSelectPatient
    {
        public SelectPatientViewModel SelectPatient { get; } = new SelectPatientViewModel();

        private DocumentInfoViewModel _documentInfo = new DocumentInfoViewModel();
        public DocumentInfoViewModel DocumentInfo
        {
            get => _documentInfo;
            set
            {
                if (Equals(_documentInfo, value))
                    return;

                _documentInfo = value;
                RaisePropertyChanged();
            }
        }

        private bool _hasFile;
        public bool HasFile
        {
            get => _hasFile;
            set
            {
                if (_hasFile == value)
                    return;

                _hasFile = value;
                RaisePropertyChanged();
            }
        }

        private Models.Local.LocalFileData _fileData;
        public Models.Local.LocalFileData FileData
        {
            get => _fileData;
            set
            {
                if (Equals(_fileData, value))
                    return;

                _fileData = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// An unknown patient id leaves the patient selection as it was.
        /// </summary>
        public async Task Initialize(int patientId)
        {
            var patient = await MobileUnity.Resolve<PatientRepository>().OnePatient(patientId);
            if (patient == null)
                return;

            SelectPatient.SetPatient(patient);
        }

        public async Task AddAttachment(FileResult mediaFile)
        {
            // Converts the picked file into local data first; HasFile is only raised once that
            // conversion has finished.
            FileData = await mediaFile.ToLocalFileData();
            HasFile = true;
        }

        public void AddAttachment(Models.Local.FileData mediaFile)
        {
        }

        public async Task<bool> Send()
        {
            return await Send(UploadStatus.Pending);
        }

        private async Task<bool> Send(UploadStatus status)
        {
            // Without a picked file, nothing is moved or stored.
            if (!HasFile)
                return false;

            await Task.Delay(100);
            // The file is moved before the record is built, so LocalPath points to the new
            // location and the original path is no longer used.
            var path = MoveFile();

            var data = new UploadFile
            {
                PatientId = SelectPatient.SelectedPatient?.Id,
                LocalPath = path,
                FileName = FileData.Filename,
                UploadStatus = status
            };

            // Copies the entered document details onto the upload record before it is stored.
            DocumentInfo.UpdateTo(data);

            var repo = MobileUnity.Resolve<UploadRepository>();
            await repo.Add(data);
            return true;
        }

        private string MoveFile()
        {
            var fileService = MobileUnity.Resolve<IFileService>();
            // The destination gets a folder of its own, so two attachments with the same name map
            // to different paths and keep the name that is uploaded.
            var destination = fileService.GetFilePath(System.IO.Path.Combine("photos", Guid.NewGuid().ToString("N")), FileData.Filename);

            fileService.Move(FileData.Path, destination);

            return destination;
        }

        public async Task<bool> SendLater()
        {
            return await Send(UploadStatus.WaitingForNetwork);
        }
    }
}
