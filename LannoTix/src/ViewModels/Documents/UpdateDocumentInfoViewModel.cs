using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;
using LannoTix.Repositories;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using Plugin.Connectivity.Abstractions;

namespace LannoTix.ViewModels.Documents
{
    /// <summary>
    /// Edits the details of a document already stored on the device. Initialize loads the document
    /// and, when it has one, its patient. Update copies the edited details back onto the same
    /// loaded object and sends it to the document web service. Update relies on Initialize having
    /// found a document, because it uses the loaded object directly.
    /// </summary>
    public class UpdateDocumentInfoViewModel : PageViewModelBase
    {
        private PhysicianFile _file;

        private FileViewModel _fileViewModel;
        public FileViewModel FileViewModel
        {
            get => _fileViewModel;
            set
            {
                if (Equals(_fileViewModel, value))
                    return;

                _fileViewModel = value;
                RaisePropertyChanged();
            }
        }

        private Patient _patient;
        public Patient Patient
        {
            get => _patient;
            set
            {
                if (Equals(_patient, value))
                    return;

                _patient = value;
                RaisePropertyChanged();
            }
        }

        private bool _isPatient;
        public bool IsPatient
        {
            get => _isPatient;
            set
            {
                if (_isPatient == value)
                    return;

                _isPatient = value;
                RaisePropertyChanged();
            }
        }
        private DocumentInfoViewModel _documentInfo;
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

        public async Task Initialize(int documentId)
        {
            var repo = MobileUnity.Resolve<DocumentRepository>();
            // A missing document leaves every property unset.
            _file = await repo.One(documentId);
            if (_file == null)
                return;

            // Both view models receive the same PhysicianFile instance, so edits written back by
            // Update are seen through FileViewModel.File as well.
            DocumentInfo = new DocumentInfoViewModel(_file);
            FileViewModel = new FileViewModel(_file);

            // Documents without a patient leave IsPatient false and Patient null.
            if (!_file.PatientId.HasValue)
                return;

            IsPatient = true;
            var patient = await MobileUnity.Resolve<PatientRepository>().OnePatient(_file.PatientId.Value);
            Patient = patient;
        }

        public async Task<bool> Update()
        {
            var connectivity = MobileUnity.Resolve<IConnectivity>();
            // Offline, an info message asks the user to connect, and the document is left
            // unchanged.
            if (!connectivity.IsConnected)
            {
                MessageBox.SetMessage(MessageType.Info, "Connectez vous à internet.", false);
                return false;
            }

            // The loaded object is changed before the request, so it keeps the edits even when the
            // web service call fails.
            DocumentInfo.UpdateTo(_file);

            var service = MobileUnity.Resolve<IDocumentWebService>();

            await service.Update(_file);

            // Success is read from the service after the awaited call, and on failure the service
            // itself is passed to the message box.
            if (service.IsSuccess)
                return true;

            MessageBox.SetMessage(service);
            return false;
        }
    }
}
