using System;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using LannoTix.Desktop.Sync;
using LannoTix.Models.Bridge;
using Xunit;

namespace LannoTix.Tests.Sync
{
    public class VegaEngineTests
    {
        /// <summary>
        /// The practice database stand-in (stubs/PracticeDb/vega.sql, plus extraSql) in a new SQLite file, read through ODBC.
        /// </summary>
        private static VegaEngine Engine(string extraSql = "", [CallerFilePath] string testFile = null)
        {
            var connectionString = $"Driver=SQLite3;Database={Path.Combine(Directory.CreateTempSubdirectory("vega").FullName, "vega.db")}";
            using (var connection = new OdbcConnection(connectionString))
            {
                connection.Open();
                // The driver runs a script of several statements only when it does not open on a comment.
                var script = File.ReadAllText(Path.Combine(Path.GetDirectoryName(testFile), "../../../stubs/PracticeDb/vega.sql"));
                new OdbcCommand(script.Substring(script.IndexOf("CREATE")) + extraSql, connection).ExecuteNonQuery();
            }
            return new VegaEngine(new DbConnectionInfo(connectionString, DbType.Odbc));
        }

        [Fact]
        public void DebtsPriceTheSessionsNotBilled()
        {
            var engine = Engine();

            var debts = engine.GetPatientDebts().ToDictionary(x => x.Patient.LocalRef);

            // B001: 3 × AMK 7.5 at 2.18 €, one with a travel IFD at 2.50 €; the next appointment is ahead.
            Assert.Equal(5155, debts["B001"].TotalSessions.Total);
            Assert.Equal(3, debts["B001"].AppointmentsToBillCount);
            Assert.False(debts["B001"].IsPastAppointment);
            // B002: AMK 8 on a Sunday (MD 20 €) with a 3 € supplement, plus a past appointment without a session.
            Assert.Equal(4044, debts["B002"].TotalSessions.Total);
            Assert.Equal(2, debts["B002"].AppointmentsToBillCount);
            Assert.True(debts["B002"].IsPastAppointment);
            Assert.Equal(0, debts["B003"].TotalSessions.Total);
            Assert.False(debts.ContainsKey("B004"));
            Assert.False(engine.HasErrors);
        }

        [Fact]
        public void DebtsReportASessionWithoutTariff()
        {
            var engine = Engine("INSERT INTO SEANCE VALUES ('S99', 'PS01', 'B003', NULL, NULL, 'XYZ', 1, 0, 0, 0, NULL, date('now'), NULL);");

            var debt = engine.GetPatientDebts().Single(x => x.Patient.LocalRef == "B003");

            Assert.Equal(0, debt.TotalSessions.Total);
            Assert.Equal(2, debt.AppointmentsToBillCount);
            Assert.Contains("S99", engine.Errors);
        }

        [Fact]
        public void UnreadableDatabaseGivesTheReason()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "pas une base");
            var engine = new VegaEngine(new DbConnectionInfo($"Driver=SQLite3;Database={file}", DbType.Odbc));

            Assert.False(engine.CanReadPatientData(out var error));
            Assert.Contains("not a database", error);
            Assert.Throws<OdbcException>(() => engine.GetPatientDebts());
        }
    }
}
