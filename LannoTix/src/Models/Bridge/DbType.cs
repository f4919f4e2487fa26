/*
 * Driver family for reading a local database, matching IBridgeService's ODBC and OLE DB driver
 * checks.
 */
namespace LannoTix.Models.Bridge
{
    public enum DbType
    {
        Odbc,
        OleDb
    }
}
