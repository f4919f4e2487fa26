
/*
 * Pairs a database connection string with its DbType. Both are supplied at construction and stay
 * writable afterwards.
 */
namespace LannoTix.Models.Bridge
{
    public class DbConnectionInfo
    {
        public DbConnectionInfo(string connectionString, DbType dbType)
        {
            ConnectionString = connectionString;
            DbType = dbType;
        }

        public string ConnectionString { get; set; }
		public DbType DbType { get; set; }
    }
}
