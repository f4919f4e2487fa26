/*
 * Launch permission: all patients, authorised patients only, or blocked.
 */
using Xamarin.Forms;

namespace LannoTix.Models.Enums
{
    public enum SmsLaunchAuthorization
    {
        ForAllPatients,
        ForAuthorizedPatientOnly,
        Blocked,
    }
}
