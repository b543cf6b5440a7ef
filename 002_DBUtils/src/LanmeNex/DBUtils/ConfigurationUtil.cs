/*
 * Reads a connection string from the application's connectionStrings section, using the
 * DbProviderType enum name as the entry name; for example, PostgreSQL looks up name="PostgreSQL",
 * and a missing entry raises ConfigurationErrorsException instead of returning null.
 */
using System.Configuration;

namespace LanmeNex.DBUtils
{
    /// <summary>
    /// 配置文件读取
    /// </summary>
    public static class ConfigurationUtil
    {
        /// <summary>
        /// 按数据库类型从配置文件读取连接字符串(connectionStrings中name为数据库类型名称，如PostgreSQL)
        /// </summary>
        public static string GetConnectionStringFromConfigurationByDbType(DbProviderType dbType)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[dbType.ToString()];
            if (settings == null)
            {
                throw new ConfigurationErrorsException("配置文件中没有数据库连接字符串：" + dbType);
            }
            return settings.ConnectionString;
        }
    }
}
