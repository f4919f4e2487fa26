/*
 * Prepares and sends a patient summary by mail. Initialize builds the request model once, from the
 * physician's mail parameters and from whether the patient has children. Send posts that model
 * through the patient web service after a connectivity check.
 */
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Repositories;

namespace LannoTix.ViewModels.Patients
{
    public class PatientMailSummaryViewModel : PageViewModelBase
    {
        #region PatientReminderModel

        private PatientReminderModel patientReminderModel;

        public PatientReminderModel PatientReminderModel
        {
            get => patientReminderModel;
            set
            {
                if (Equals(patientReminderModel, value))
                    return;
                patientReminderModel = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region HasChildren

        private bool _hasChildren;

        public bool HasChildren
        {
            get => _hasChildren;
            set
            {
                if (_hasChildren == value)
                    return;
                _hasChildren = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        public async Task Initialize(int patientId)
        {
            var parameters = Models.Local.UserSettings.Current.PhysicianParameters;
            if (PatientReminderModel != null)
                return; // already initialized

            // Assets are always requested here, and whether durations are shown follows the
            // physician parameter.
            PatientReminderModel = new PatientReminderModel
            {
                Id = patientId,
                IncludeAssets = true,
                ShowDuration = parameters.ShowDurationInMail,
            };

            // The signature is copied only when the physician has enabled it; otherwise
            // MailSignature keeps its default.
            if (parameters.UseMailSignature)
                PatientReminderModel.MailSignature = parameters.MailSignature;

            // Children are included in the summary whenever the repository reports that the
            // patient has any.
            HasChildren = await Mobile.Core.Helpers.MobileUnity.Resolve<PatientRepository>().HasChildren(patientId);
            PatientReminderModel.IncludeChildren = HasChildren;
        }

        public async Task<bool> Send()
        {
            if (!IsConnected)
            {
                MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Load, "Connectez vous à internet", false);
                return false;
            }

            // IsBusy is cleared in finally even if the service call throws. A failed call passes
            // the service to SetMessageAndReturn and returns false.
            try
            {
                IsBusy = true;
                var patientWebService = Mobile.Core.Helpers.MobileUnity.Resolve<IPatientWebService>();
                await patientWebService.SendSummary(PatientReminderModel);
                if (patientWebService.IsSuccess)
                    return true;
                SetMessageAndReturn(patientWebService);
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
