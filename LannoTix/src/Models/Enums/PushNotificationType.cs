/*
 * Bit flags for push notification kinds, each with a French label; no member uses value 2. A
 * preference combines bits, so NewOnlineAppointment | NewSmsMessage is 1 + 32 = 33, and None, 0,
 * selects nothing. IPushTokenWebService.AddOrUpdate takes such a combined value.
 */
using Mobile.Core.Attributes;
using System;
using Xamarin.Essentials;

namespace LannoTix.Models.Enums
{
    [Flags]
    public enum PushNotificationType
    {
        None = 0,

        [EnumName("Nouveau RDV en ligne")]
        NewOnlineAppointment = 1,

        [EnumName("Annulations")]
        AppointmentCancelled = 4,

        [EnumName("Acceptations")]
        AppointmentAccepted = 8,

        [EnumName("Refusées")]
        AppointmentRefused = 16,

        [EnumName("Réponses SMS")]
        NewSmsMessage = 32,

        [EnumName("Je m'inscris en ligne")]
        NewOnlinePatient = 64,

        [EnumName("Orientations (Liste d'attente)")]
        NewPatientOnQueue = 128,

        [EnumName("Messages")]
        NewContactMessage = 256,

        [EnumName("Nouveau document")]
        NewDocument = 512,

        [EnumName("Demandes de confirmation")]
        AppointmentToBeConfirmedFromAgenda = 1024,

        [EnumName("Annulations admin")]
        AppointmentCancelledFromAgenda = 2048,

        [EnumName("SMS non envoyés")]
        SmsAppNotSent = 4096,

        [EnumName("En salle d'attente")]
        PatientInWaitingRoom = 8192
    }
}
