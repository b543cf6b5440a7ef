using System.Data.SqlClient;
using System.Data.Common;

namespace LanmeNex.DBUtils
{
  /// <summary>
  /// 支持.net的数据库的枚举类型
  /// </summary>
  public enum DbProviderType
  {
    /// <summary>
    /// SQL Server
    /// </summary>
    [System.ComponentModel.Description("System.Data.SqlClient")]
    SqlServer,
    /// <summary>
    /// SQL Server CE SQL server 精简版
    /// System.Data.SqlServerCe.3.5 Data Source=数据库地址;LCID=2052;Password=&lt;password&gt;;File Mode="shared read";Encrypt=FALSE;Max Database Size=250;Default Lock Escalation=100;
    /// </summary>
    [System.ComponentModel.Description("System.Data.SqlServerCe")]
    SqlServerCe,
    /// <summary>
    /// OLE DB
    /// </summary>
    [System.ComponentModel.Description("System.Data.OleDb")]
    OleDb,
    /// <summary>
    /// ODBC
    /// </summary>
    [System.ComponentModel.Description("System.Data.ODBC")]
    ODBC,
    /// <summary>
    /// Oracle
    /// </summary>
    [System.ComponentModel.Description("Oracle.DataAccess.Client")]
    Oracle,
    /// <summary>
    /// Micorsoft Oracle
    /// </summary>
    [System.ComponentModel.Description("System.Data.OracleClient")]
    OracleMicrosoft,
    /// <summary>
    /// MySql
    /// </summary>
    [System.ComponentModel.Description("MySql.Data.MySqlClient")]
    MySql,
    /// <summary>
    /// SQLite
    /// </summary>
    [System.ComponentModel.Description("System.Data.SQLite")]
    SQLite,
    /// <summary>
    /// FireBird
    /// </summary>
    [System.ComponentModel.Description("FirebirdSql.Data.Firebird")]
    Firebird,
    /// <summary>
    /// PostgreSQL
    /// </summary>
    [System.ComponentModel.Description("Npgsql")]
    PostgreSQL,
    /// <summary>
    /// IBM DB2 for iSeries 
    /// </summary>
    [System.ComponentModel.Description("IBM.Data.DB2.iSeries")]
    DB2,
    /// <summary>
    /// IBM Informix Dynamic Server
    /// </summary>
    [System.ComponentModel.Description("IBM.Data.Informix")]
    Informix
  }
}
