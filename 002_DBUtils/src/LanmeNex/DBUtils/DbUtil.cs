/*
 * Copies the schema and rows of a DbDataReader's current result set into a new DataTable through
 * DataTable.Load, so callers get rows they can use without the reader.
 */
using System.Data;
using System.Data.Common;

namespace LanmeNex.DBUtils
{
    /// <summary>
    /// 数据访问辅助类
    /// </summary>
    public static class DbUtil
    {
        /// <summary>
        /// 将DbDataReader的数据转换为DataTable
        /// </summary>
        public static DataTable DataReaderTransToTable(DbDataReader reader)
        {
            DataTable dataTable = new DataTable();
            dataTable.Load(reader);
            return dataTable;
        }
    }
}
