using System;
using System.Data;
using System.Data.Common;
using System.Transactions;

namespace LanmeNex.DBUtils
{
    /// <summary>
    /// 数据连接会话(同一数据库一个连接)
    /// </summary>
    public partial class DbSession : IDisposable
    {
        /// <summary>
        /// 数据库访问
        /// </summary>
        private DbProviderFactory _providerFactory;

        /// <summary>
        /// 连接字符串
        /// </summary>
        private string _connectionString;

        /// <summary>
        /// 数据库连接
        /// </summary>
        private DbConnection _connection;

        /// <summary>
        /// 会话工厂
        /// </summary>
        private DbSessionFactory _sessionFactory;

        /// <summary>
        /// 数据会话事务
        /// </summary>
        private DbTransaction _sessionTransaction;

        /// <summary>
        /// 事务范围
        /// </summary>
        private TransactionScope _sessionTransactionScope;

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        internal DbSession(DbSessionFactory sessionFactory)
        {
            // The session copies the factory's connection string and provider factory once; later
            // changes on the factory do not reach an existing session.
            _sessionFactory = sessionFactory;
            _connectionString = sessionFactory.ConnectionString;
            _providerFactory = sessionFactory.ProviderFactory;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 数据库访问
        /// </summary>
        public DbProviderFactory ProviderFactory
        {
            get { return this._providerFactory; }
        }

        /// <summary>
        /// 连接字符串
        /// </summary>
        public string ConnectionString
        {
            get { return this._connectionString; }
        }

        /// <summary>
        /// 数据库连接
        /// </summary>
        public DbConnection Connection
        {
            get { return this._connection; }
        }

        /// <summary>
        /// 会话工厂
        /// </summary>
        public DbSessionFactory SessioFactory
        {
            get { return this._sessionFactory; }
        }

        /// <summary>
        /// 事务
        /// </summary>
        public DbTransaction SessionDbTransaction
        {
            get { return this._sessionTransaction; }
        }

        /// <summary>
        /// 事务范围
        /// </summary>
        public TransactionScope SessionTransactionScope
        {
            get { return this._sessionTransactionScope; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// 打开连接,并开启一个事务
        /// </summary>
        public DbTransaction BeginTrans()
        {
            // The connection is created on first use and opened when it is not open (Close and the
            // DataTable queries close it); later calls reuse it and start a new transaction on it.
            if (_connection == null)
            {
                _connection = _providerFactory.CreateConnection();
                _connection.ConnectionString = _connectionString;
            }
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }

            // Each call replaces the stored transaction, so a transaction started earlier is no
            // longer reachable through SessionDbTransaction.
            _sessionTransaction = _connection.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

            return _sessionTransaction;
        }

        /// <summary>
        /// 打开连接,并以指定的锁定级别开启一个事务
        /// </summary>
        /// <param name="isolationLevel">事务锁定级别</param>
        public DbTransaction BeginTrans(System.Data.IsolationLevel isolationLevel)
        {
            // Same lazy open as the parameterless overload; only the isolation level differs.
            if (_connection == null)
            {
                _connection = _providerFactory.CreateConnection();
                _connection.ConnectionString = _connectionString;
            }
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }

            _sessionTransaction = _connection.BeginTransaction(isolationLevel);

            return _sessionTransaction;
        }

        /// <summary>
        /// 构建一个事务范围
        /// </summary>
        public TransactionScope BeginTransactionScope()
        {
            // The scope is created before the connection is opened, so the connection opens
            // inside the scope and is enlisted in its transaction.
            _sessionTransactionScope = new TransactionScope(TransactionScopeOption.Required);

            // A closed connection is opened inside the scope; one that is already open (after
            // BeginTrans or an earlier scope) is enlisted in the scope's transaction instead.
            if (_connection == null)
            {
                _connection = _providerFactory.CreateConnection();
            }

            if (_connection.State == ConnectionState.Open)
            {
                _connection.EnlistTransaction(Transaction.Current);
            }
            else
            {
                _connection.ConnectionString = _connectionString;
                _connection.Open();
            }

            return _sessionTransactionScope;
        }

        /// <summary>
        /// 构建一个事务范围
        /// </summary>
        /// <param name="scopeOption">事务范围选项</param>
        public TransactionScope BeginTransactionScope(TransactionScopeOption scopeOption)
        {
            // The stored scope is replaced on each call; the caller owns the returned scope and
            // decides when to complete and dispose it.
            _sessionTransactionScope = new TransactionScope(scopeOption);

            // As in the parameterless overload: opened inside the scope, or enlisted when already open.
            if (_connection == null)
            {
                _connection = _providerFactory.CreateConnection();
            }

            if (_connection.State == ConnectionState.Open)
            {
                _connection.EnlistTransaction(Transaction.Current);
            }
            else
            {
                _connection.ConnectionString = _connectionString;
                _connection.Open();
            }

            return _sessionTransactionScope;
        }

        /// <summary>
        /// 构建一个事务范围
        /// </summary>
        /// <param name="scopeOption">事务范围选项</param>
        /// <param name="timeout">事务范围超时时间起始</param>
        public TransactionScope BeginTransactionScope(TransactionScopeOption scopeOption, TimeSpan timeout)
        {
            // The timeout is passed straight to TransactionScope, so when it elapses the ambient
            // transaction is aborted.
            _sessionTransactionScope = new TransactionScope(scopeOption, timeout);

            // Same open sequence as the other scope overloads, with a caller-given timeout added.
            if (_connection == null)
            {
                _connection = _providerFactory.CreateConnection();
            }

            if (_connection.State == ConnectionState.Open)
            {
                _connection.EnlistTransaction(Transaction.Current);
            }
            else
            {
                _connection.ConnectionString = _connectionString;
                _connection.Open();
            }

            return _sessionTransactionScope;
        }

        /// <summary>
        /// 执行SQL命令，返回影响行数
        /// </summary>
        /// <param name="strSql">sql command</param>
        public int ExectuteNonQuery(string strSql, params DbParameter[] parameters)
        {
            int affectedRows = 0;

            // ExecuteSql supplies the command and the transaction; the lambda writes its result
            // into a local that is returned after the call.
            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                // The command is bound to the supplied transaction, which must belong to the same
                // connection as the command.
                sqlCommand.Transaction = sqlTransaction;

                affectedRows = sqlCommand.ExecuteNonQuery();

            }, strSql, CommandType.Text, parameters);

            return affectedRows;
        }

        /// <summary>
        /// 执行SQL命令，返回影响行数
        /// </summary>
        /// <param name="strSql">sql command</param>
        public int ExectuteNonQuery(string strSql, CommandType commandType, params DbParameter[] parameters)
        {
            int affectedRows = 0;

            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                sqlCommand.Transaction = sqlTransaction;

                affectedRows = sqlCommand.ExecuteNonQuery();

            }, strSql, commandType, parameters);

            return affectedRows;
        }

        /// <summary>
        /// 执行sql并返回DbDataReader对象
        /// </summary>
        /// <param name="strSql">sql command</param>
        public DbDataReader ExecuteReader(string strSql, params DbParameter[] parameters)
        {
            // The reader is returned still open, so the caller must close it before running
            // another command on the same connection.
            DbDataReader reader = null;

            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                sqlCommand.Transaction = sqlTransaction;

                reader = sqlCommand.ExecuteReader();

            }, strSql, CommandType.Text, parameters);

            return reader;
        }

        /// <summary>
        /// 执行sql并返回DbDataReader对象
        /// </summary>
        /// <param name="strSql">sql command</param>
        public DbDataReader ExecuteReader(string strSql, CommandType commandType, params DbParameter[] parameters)
        {
            DbDataReader reader = null;

            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                sqlCommand.Transaction = sqlTransaction;

                reader = sqlCommand.ExecuteReader();

            }, strSql, commandType, parameters);

            return reader;
        }

        /// <summary>
        /// 执行SQL命令,返回查询结果第一行第一列的值
        /// </summary>
        /// <param name="strSql">sql command</param>
        public object ExecuteScalar(string strSql, params DbParameter[] parameters)
        {
            object objVal = null;

            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                sqlCommand.Transaction = sqlTransaction;

                objVal = sqlCommand.ExecuteScalar();

            }, strSql, CommandType.Text, parameters);

            return objVal;
        }

        /// <summary>
        /// 执行SQL命令,返回查询结果第一行第一列的值
        /// </summary>
        /// <param name="strSql">sql command</param>
        public object ExecuteScalar(string strSql, CommandType commandType, params DbParameter[] parameters)
        {
            object objVal = null;

            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                sqlCommand.Transaction = sqlTransaction;

                objVal = sqlCommand.ExecuteScalar();

            }, strSql, commandType, parameters);

            return objVal;
        }

        /// <summary>
        /// 执行sql并返回DataTable对象
        /// </summary>
        /// <param name="strSql">sql command</param>
        public DataTable ExecuteDataTable(string strSql, params DbParameter[] parameters)
        {
            DataTable dataTable = null;

            // Reading with CloseConnection means closing the reader also closes the underlying
            // connection.
            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                sqlCommand.Transaction = sqlTransaction;

                using (DbDataReader reader = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // The reader is fully read into the table before it is closed, so the returned
                    // table stays usable afterwards.
                    dataTable = DbUtil.DataReaderTransToTable(reader);
                    reader.Close();
                }
            }, strSql, CommandType.Text, parameters);

            return dataTable;
        }

        /// <summary>
        /// 执行sql并返回DataTable对象
        /// </summary>
        /// <param name="strSql">sql command</param>
        public DataTable ExecuteDataTable(string strSql, CommandType commandType, params DbParameter[] parameters)
        {
            DataTable dataTable = null;

            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                sqlCommand.Transaction = sqlTransaction;

                using (DbDataReader reader = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    dataTable = DbUtil.DataReaderTransToTable(reader);
                    reader.Close();
                }
            }, strSql, commandType, parameters);

            return dataTable;
        }

        /// <summary>
        /// 执行sql并返回DataSet对象,sql中各表之间以;分隔
        /// </summary>
        /// <param name="strSql">sql command</param>
        public DataSet ExecuteDataSet(string strSql, params DbParameter[] parameters)
        {
            // The data set is created before execution, so it is never null and is empty when
            // nothing is loaded.
            DataSet dataSet = new DataSet();

            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                sqlCommand.Transaction = sqlTransaction;

                using (DbDataReader reader = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Tables are named by result order: with two result sets they are Table0 and
                    // Table1.
                    int index = 0;
                    do
                    {
                        DataTable dataTable = new DataTable("Table" + index);
                        // DataTable.Load moves the reader to the next result on its own and closes
                        // it after the last one, so the loop only checks IsClosed; calling
                        // NextResult here as well would skip every second result.
                        dataTable.Load(reader);
                        dataSet.Tables.Add(dataTable);
                        index++;
                    }
                    while (!reader.IsClosed);
                    reader.Close();
                }
            }, strSql, CommandType.Text, parameters);

            return dataSet;
        }

        /// <summary>
        /// 执行sql并返回DataSet对象,sql中各表之间以;分隔
        /// </summary>
        /// <param name="strSql">sql command</param>
        public DataSet ExecuteDataSet(string strSql, CommandType commandType, params DbParameter[] parameters)
        {
            DataSet dataSet = new DataSet();

            ExecuteSql((sqlCommand, sqlTransaction) =>
            {
                sqlCommand.Transaction = sqlTransaction;

                using (DbDataReader reader = sqlCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Tables are named Table0, Table1 and so on, in result-set order.
                    int index = 0;
                    do
                    {
                        DataTable dataTable = new DataTable("Table" + index);
                        dataTable.Load(reader);
                        dataSet.Tables.Add(dataTable);
                        index++;
                    }
                    while (!reader.IsClosed);
                    reader.Close();
                }
            }, strSql, commandType, parameters);

            return dataSet;
        }

        /// <summary>
        /// 关闭Connection
        /// </summary>
        public void Close()
        {
            // Only an open connection is closed; the connection object is kept, so BeginTrans can
            // reuse it without creating a new one.
            if (_connection != null && _connection.State == ConnectionState.Open)
                _connection.Close();
        }
        #endregion

        #region private methods

        /// <summary>
        /// 打开连接(未打开时)，构建命令，并将命令与当前事务交给action执行
        /// </summary>
        private void ExecuteSql(Action<DbCommand, DbTransaction> action, string strSql, CommandType commandType, DbParameter[] parameters)
        {
            if (_connection == null)
            {
                _connection = _providerFactory.CreateConnection();
                _connection.ConnectionString = _connectionString;
            }

            // ExecuteDataTable and ExecuteDataSet close the connection through CloseConnection,
            // so it is opened again here when needed.
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }

            DbCommand sqlCommand = _connection.CreateCommand();
            sqlCommand.CommandText = strSql;
            sqlCommand.CommandType = commandType;
            if (parameters != null)
            {
                sqlCommand.Parameters.AddRange(parameters);
            }

            // A committed or rolled-back transaction has no connection any more and is not handed on.
            action(sqlCommand, _sessionTransaction != null && _sessionTransaction.Connection != null ? _sessionTransaction : null);
        }

        #endregion

        #region IDisposable 成员

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Dispose only closes the connection; it does not touch any stored transaction or
            // transaction scope.
            if (_connection != null) this.Close();
        }

        #endregion
    }
}
