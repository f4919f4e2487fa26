using System;
using System.Data.Odbc;
using LannoTix.Interfaces.Sync;
using LannoTix.Models.Bridge;
using LannoTix.Models.Local;

namespace LannoTix.Desktop.Sync
{
    /// <summary>
    /// Finds the practice software from the user's settings (VegaDbConnectionInfo). The installed Vega database is
    /// announced by the environment variable LANNOTIX_VEGA_DB (its ODBC connection string), which sets the settings.
    /// </summary>
    public class BridgeService : IBridgeService
    {
        public const string VegaDbVariable = "LANNOTIX_VEGA_DB";

        private DbConnectionInfo _connectionInfo;

        public event EventHandler<double> DownloadProgress;
        public event EventHandler DownloadCompleted;

        public SoftwareSource GetAndInitializeSoftwareSource()
        {
            var installed = Environment.GetEnvironmentVariable(VegaDbVariable);
            var settings = UserSettings.Current;
            if (!string.IsNullOrEmpty(installed) && settings != null && settings.VegaDbConnectionInfo?.ConnectionString != installed)
            {
                settings.VegaDbConnectionInfo = new DbConnectionInfo(installed, DbType.Odbc);
                settings.Save();
            }

            _connectionInfo = settings?.VegaDbConnectionInfo ?? (string.IsNullOrEmpty(installed) ? null : new DbConnectionInfo(installed, DbType.Odbc));
            return _connectionInfo == null ? SoftwareSource.None : SoftwareSource.Vega;
        }

        public IEngine GetEngineService()
        {
            return GetAndInitializeSoftwareSource() == SoftwareSource.None ? null : new VegaEngine(_connectionInfo);
        }

        /// <summary>
        /// True when the ODBC driver manager loads and finds the driver (or data source) the connection names: an
        /// error of the manager itself, rather than of the driver, means it does not.
        /// </summary>
        public bool HasOdbcDrivers()
        {
            try
            {
                using (var connection = new OdbcConnection(_connectionInfo?.ConnectionString))
                    connection.Open();
                return true;
            }
            catch (OdbcException e)
            {
                return !e.Errors[0].Message.Contains("Driver Manager]");
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Véga is read through ODBC here, in place of OLE DB: present when the ODBC driver is.</summary>
        public bool HasOledbDrivers()
        {
            return HasOdbcDrivers();
        }

        /// <summary>
        /// Drivers come with the system here (unixodbc and the database's ODBC driver), so there is nothing to
        /// download: it says so and lets the caller check again.
        /// </summary>
        public void DownloadOdbcDriver()
        {
            Complete("Les pilotes ODBC s'installent avec le système (unixodbc et le pilote de la base).");
        }

        public void DownloadOledbDriver()
        {
            Complete("OLE DB n'existe que sous Windows.");
        }

        /// <summary>
        /// Nothing calls it: the data is read when a page asks for it.
        /// </summary>
        public void StartWatch()
        {
        }

        private void Complete(string message)
        {
            Console.Error.WriteLine(message);
            DownloadProgress?.Invoke(this, 1);
            DownloadCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
