/*
 * Holds file upload metadata: a title, a note, a patient note, patient visibility and an optional
 * patient id.
 */
namespace LannoTix.Interfaces
{
  public interface IUploadFile
  {
    string Note { get; set; }
    bool IsVisibleForPatient { get; set; }
    int? PatientId { get; set; }
    string Title { get; set; }
    string PatientNote { get; set; }
  }
}
