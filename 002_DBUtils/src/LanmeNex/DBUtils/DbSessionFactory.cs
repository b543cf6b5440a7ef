/*
 * Builds DbSession objects for one provider type and connection string, and makes DbParameter
 * objects typed for that provider. Each constructor sets the connection string and the provider
 * factory first and then creates the first session, whose constructor copies both values from this
 * factory. OpenSession hands out the held session and replaces it only when a different connection
 * string is given. The PrepareDbParameter overloads map a CLR type to a DbType through
 * ConvertFromSystemType and send null as DBNull.
 */
using System;
using System.Reflection;
using System.Linq;

using System.Data;
using System.Data.Common;
using System.ComponentModel;

namespace LanmeNex.DBUtils
{
    /// <summary>
    /// 数据库会话工厂
    /// </summary>
    public class DbSessionFactory
    {
        /// <summary>
        /// 当前会话
        /// </summary>
        private DbSession _currentSession;

        /// <summary>
        /// 当前会话连接字符串
        /// </summary>
        private string _strConnection;

        /// <summary>
        /// 数据库类型
        /// </summary>
        private DbProviderType _dbType;

        /// <summary>
        /// DbProviderFactory对象
        /// </summary>
        private DbProviderFactory _dbProviderFactory;

        /// <summary>
        /// 当前会话
        /// </summary>
        public DbSession CurrentSession
        {
            get { return _currentSession; }
        }

        /// <summary>
        /// 当前会话连接字符串
        /// </summary>
        public string ConnectionString
        {
            get { return _strConnection; }
        }

        /// <summary>
        /// 数据库类型
        /// </summary>
        public DbProviderType ProviderType
        {
            get { return _dbType; }
        }

        /// <summary>
        /// DbProviderFactory对象
        /// </summary>
        public DbProviderFactory ProviderFactory
        {
            get { return _dbProviderFactory; }
        }

        /// <summary>
        /// 创建DbSessionFactory对象实例
        /// from web.config read connection string by default
        /// </summary>
        public DbSessionFactory(DbProviderType dbType)
        {
            // On a new instance _currentSession is still null, so this branch runs every time.
            if (this._currentSession == null)
            {
                this._dbType = dbType;

                this._strConnection = ConfigurationUtil.GetConnectionStringFromConfigurationByDbType(dbType);
                // The provider name passed to GetFactory is the enum member's Description, or the
                // member name when it has none; DbProviderFactories throws when no provider is
                // registered under that name.
                this._dbProviderFactory = DbProviderFactories.GetFactory(GetEnumDescription(this._dbType));

                // This must come last, because DbSession's constructor reads ConnectionString and
                // ProviderFactory from this factory.
                this._currentSession = new DbSession(this);
            }
        }

        /// <summary>
        /// 创建DbSessionFactory对象实例
        /// </summary>
        /// <param name="dbType">数据库类型</param>
        /// <param name="strConn">连接字符串</param>
        public DbSessionFactory(DbProviderType dbType, string strConn)
        {
            if (this._currentSession == null)
            {
                this._dbType = dbType;

                this._strConnection = strConn;
                this._dbProviderFactory = DbProviderFactories.GetFactory(GetEnumDescription(this._dbType));

                // As in the other constructor, the session is made only after both values it
                // copies are set.
                this._currentSession = new DbSession(this);
            }
        }

        /// <summary>
        /// 打开一个会话
        /// </summary>
        public DbSession OpenSession()
        {
            // Both constructors create a session, so this normally returns the existing one.
            if (_currentSession == null)
            {
                _currentSession = new DbSession(this);
            }

            return _currentSession;
        }

        /// <summary>
        /// 打开一个会话
        /// </summary>
        /// <param name="strConn">连接字符串</param>
        public DbSession OpenSession(string strConn)
        {
            // A new session is made when none exists or the connection string differs from the
            // current one; the earlier session stays with its callers.
            if (this._currentSession == null || this._strConnection != strConn)
            {
                // The field is updated before the session is built so that the new session copies
                // the new string; the factory's ConnectionString then reports the most recent one.
                this._strConnection = strConn;
                this._currentSession = new DbSession(this);
            }

            return _currentSession;
        }

        /// <summary>
        /// 构建一个DbParameter对象实例
        /// </summary>
        public DbParameter PrepareDbParameter<T>(string name, T value)
        {
            DbParameter dbParameter = _dbProviderFactory.CreateParameter();
            dbParameter.ParameterName = name;
            // The DbType comes from the compile-time type T, not from the value: for T = object or
            // T = int?, GetTypeCode gives Object, so the parameter is DbType.Object even when it
            // holds an int.
            dbParameter.DbType = ConvertFromSystemType(typeof(T));
            // A null value is sent as DBNull; otherwise the string type takes Convert.ToString and
            // any other type is converted to its runtime type.
            dbParameter.Value = value == null ? (object)DBNull.Value : dbParameter.DbType == DbType.String ? Convert.ToString(value) : System.Convert.ChangeType(value, value.GetType());

            return dbParameter;
        }

        /// <summary>
        /// 构建一个DbParameter对象实例
        /// </summary>
        public DbParameter PrepareDbParameter<T>(string name, ParameterDirection parameterDirection, T value)
        {
            // This is the same mapping as the overload above, with an explicit direction.
            DbParameter dbParameter = _dbProviderFactory.CreateParameter();
            dbParameter.Direction = parameterDirection;
            dbParameter.ParameterName = name;
            dbParameter.DbType = ConvertFromSystemType(typeof(T));
            dbParameter.Value = value == null ? (object)DBNull.Value : dbParameter.DbType == DbType.String ? Convert.ToString(value) : System.Convert.ChangeType(value, value.GetType());

            return dbParameter;
        }

        /// <summary>
        /// 构建一个DbParameter对象实例
        /// </summary>
        public DbParameter PrepareDbParameter(string name, object value)
        {
            DbParameter dbParameter = _dbProviderFactory.CreateParameter();
            dbParameter.ParameterName = name;
            // The type is taken from the runtime value; a null value has no type and maps to Int32.
            dbParameter.DbType = ConvertFromSystemType(value == null ? null : value.GetType());

            //存储过程中的输出参数
            if ((dbParameter.Direction == ParameterDirection.InputOutput || dbParameter.Direction == ParameterDirection.Output) && (value is DateTime))
                dbParameter.DbType = DbType.Date;

            // For value 5, DbType is Int32 and ChangeType(5, typeof(int)) returns 5; for the
            // string "a", Convert.ToString returns "a".
            dbParameter.Value = value == null ? (object)DBNull.Value : dbParameter.DbType == DbType.String ? Convert.ToString(value) : System.Convert.ChangeType(value, value.GetType());
            return dbParameter;
        }

        /// <summary>
        /// 构建一个DbParameter对象实例
        /// </summary>
        public DbParameter PrepareDbParameter(string name, ParameterDirection parameterDirection, object value)
        {
            DbParameter dbParameter = _dbProviderFactory.CreateParameter();
            dbParameter.Direction = parameterDirection;
            dbParameter.ParameterName = name;
            // Direction is set before this point, so the DateTime check below sees it: an Output
            // or InputOutput parameter holding a DateTime is sent as DbType.Date instead of
            // DateTime.
            dbParameter.DbType = ConvertFromSystemType(value == null ? null : value.GetType());

            //存储过程中的输出参数
            if ((dbParameter.Direction == ParameterDirection.InputOutput || dbParameter.Direction == ParameterDirection.Output) && (value is DateTime))
                dbParameter.DbType = DbType.Date;

            dbParameter.Value = value == null ? (object)DBNull.Value : dbParameter.DbType == DbType.String ? Convert.ToString(value) : System.Convert.ChangeType(value, value.GetType());

            return dbParameter;
        }

        /// <summary> 
        /// 获取枚举的描述
        /// </summary>
        /// <param name="value">需要获取描述的枚举</param>
        /// <returns>描述信息</returns>
        private string GetEnumDescription(Enum value)
        {
            // This reads the DescriptionAttribute on the enum field named by the value. The
            // attribute allows only one instance per member, so SingleOrDefault yields it or null.
            DescriptionAttribute attribute = value.GetType()
                .GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() as DescriptionAttribute;

            return attribute == null ? value.ToString() : attribute.Description;
        }

        /// <summary>
        /// 将类型转换成System.Data.DbType
        /// </summary>
        private DbType ConvertFromSystemType(Type type)
        {
            // The checks run in order and the first match wins. An enum reports its underlying
            // type's TypeCode, so an int-based enum maps to Int32.
            if (type == typeof(Boolean))
            {
                return DbType.Boolean;
            }

            if (Type.GetTypeCode(type) == TypeCode.Byte)
            {
                return DbType.Byte;
            }

            if (Type.GetTypeCode(type) == TypeCode.SByte)
            {
                return DbType.SByte;
            }

            if (Type.GetTypeCode(type) == TypeCode.Int16)
            {
                return DbType.Int16;
            }

            // A null Type gives TypeCode.Empty, so a null value in the object overloads ends up
            // here as Int32.
            if (Type.GetTypeCode(type) == TypeCode.Int32 || Type.GetTypeCode(type) == TypeCode.Empty)
            {
                return DbType.Int32;
            }

            if (Type.GetTypeCode(type) == TypeCode.Int64)
            {
                return DbType.Int64;
            }

            if (Type.GetTypeCode(type) == TypeCode.UInt16)
            {
                return DbType.UInt16;
            }

            if (Type.GetTypeCode(type) == TypeCode.UInt32)
            {
                return DbType.UInt32;
            }

            // byte[] has TypeCode.Object, so it is matched by identity rather than by type code.
            if (type == typeof(byte[]))
            {
                return DbType.Binary;
            }

            if (Type.GetTypeCode(type) == TypeCode.UInt64)
            {
                return DbType.UInt64;
            }

            if (Type.GetTypeCode(type) == TypeCode.Single)
            {
                return DbType.Single;
            }

            if (Type.GetTypeCode(type) == TypeCode.Double)
            {
                return DbType.Double;
            }

            if (type == typeof(Decimal))
            {
                return DbType.Decimal;
            }

            if (type == typeof(Guid))
            {
                return DbType.Guid;
            }

            // The Output and InputOutput object overloads may later replace this with DbType.Date.
            if (Type.GetTypeCode(type) == TypeCode.DateTime)
            {
                return DbType.DateTime;
            }

            if (type == typeof(String))
            {
                return DbType.String;
            }

            // Every type not matched above falls through to Object, for example char, TimeSpan and
            // any Nullable<T>.
            return DbType.Object;
        }
    }
}
