/*
 * Read side of a local practice-software source. It reports whether data files exist and reads
 * patients, debts, appointments without a session and physicians. It also lists the folders and
 * files to upload, checks whether patient data is readable, and exposes the collected error text.
 */
using LannoTix.Models.Api;
using LannoTix.Models.Bridge;
using LannoTix.Models.Db;
using LannoTix.Models.Sync;
using LannoTix.Models.Ui;
using LannoTix.Models.Vega;
using System;
using System.Collections.Generic;

namespace LannoTix.Interfaces.Sync
{
    public interface IEngine
    {
        bool HasFiles();
        SoftwareSource SoftwareSource { get; }
        List<Patient> GetPatients(DateTime? lastModification);
        List<PatientDebts> GetPatientDebts();
        List<VegaAppointment> AppointmentWithoutSession();
        List<LocalPhysician> GetPhysicians();
        IReadOnlyList<string> GetDirectoriesToUpload();
        IEnumerable<string> GetFilesToUpload();
        bool CanReadPatientData(out string error);
        string Errors { get; }
        bool HasErrors { get; }
    }
}
