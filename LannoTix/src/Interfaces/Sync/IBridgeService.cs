/*
 * Bridge to local practice software. It detects the source, supplies its IEngine, checks for and
 * downloads OLE DB or ODBC drivers while raising progress and completion events, and starts
 * watching.
 */
using LannoTix.Models.Api;
using LannoTix.Models.Bridge;
using LannoTix.Models.Sync;
using System;

namespace LannoTix.Interfaces.Sync
{
    public interface IBridgeService
    {
        SoftwareSource GetAndInitializeSoftwareSource();
        IEngine GetEngineService();

        event EventHandler<double> DownloadProgress;
        event EventHandler DownloadCompleted;
        void DownloadOledbDriver();
        void DownloadOdbcDriver();
        bool HasOledbDrivers();
        bool HasOdbcDrivers();
        void StartWatch();
    }
}
