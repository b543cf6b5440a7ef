/*
 * Integration tests for DbSession against a real PostgreSQL database, whose connection string
 * comes from configuration. Each test gets a fresh session over an emptied dbutils_test table. The
 * tests cover every execute form with parameters, explicit transactions, TransactionScope, null
 * parameter values and sessions opened with a different connection string.
 */
using System.Data;
using System.Data.Common;
using System.Transactions;
using LanmeNex.DBUtils;
using NUnit.Framework;

namespace LanmeNex.Tests
{
    [TestFixture]
    public class DbUtilsTests
    {
        private DbSessionFactory factory;
        private DbSession session;

        [SetUp]
        public void SetUp()
        {
            // 连接字符串按数据库类型取自配置文件
            factory = new DbSessionFactory(DbProviderType.PostgreSQL);
            session = factory.OpenSession();
            // Creating the table only when it is missing and then deleting all rows gives every
            // test a zero-row starting point.
            session.ExectuteNonQuery("CREATE TABLE IF NOT EXISTS dbutils_test (id int PRIMARY KEY, name varchar(20)); DELETE FROM dbutils_test;");
        }

        [TearDown]
        public void TearDown()
        {
            // Each SetUp opens a new session, so disposing it here keeps connections from piling
            // up across tests.
            session.Dispose();
        }

        private long Count()
        {
            // PostgreSQL's count(*) returns bigint, which arrives as a boxed long, so the cast
            // must be to long.
            return (long)session.ExecuteScalar("SELECT count(*) FROM dbutils_test");
        }

        [Test]
        public void ParameterisedSqlReadsBackThroughEveryExecuteForm()
        {
            // ExectuteNonQuery returns the number of affected rows, here 1 for a single insert.
            Assert.AreEqual(1, session.ExectuteNonQuery("INSERT INTO dbutils_test VALUES (@id, @name)",
                factory.PrepareDbParameter("id", 1), factory.PrepareDbParameter("name", "甲")));
            session.ExectuteNonQuery("INSERT INTO dbutils_test VALUES (@id, @name)",
                factory.PrepareDbParameter("id", 2), factory.PrepareDbParameter("name", "乙"));

            // ExecuteScalar yields the first column of the first row, so id 1 gives "甲".
            Assert.AreEqual("甲", session.ExecuteScalar("SELECT name FROM dbutils_test WHERE id = @id", factory.PrepareDbParameter("id", 1)));
            using (DbDataReader reader = session.ExecuteReader("SELECT name FROM dbutils_test WHERE id = @id", factory.PrepareDbParameter("id", 2)))
            {
                Assert.IsTrue(reader.Read());
                Assert.AreEqual("乙", reader.GetString(0));
            }
            // The filter id > 0 matches both rows, and ORDER BY id puts id 2 ("乙") at index 1.
            DataTable dataTable = session.ExecuteDataTable("SELECT id, name FROM dbutils_test WHERE id > @id ORDER BY id", factory.PrepareDbParameter("id", 0));
            Assert.AreEqual(2, dataTable.Rows.Count);
            Assert.AreEqual("乙", dataTable.Rows[1]["name"]);
            // 连接已被DataTable的CloseConnection关闭，下一条命令重新打开它
            DataSet dataSet = session.ExecuteDataSet("SELECT id FROM dbutils_test ORDER BY id; SELECT name FROM dbutils_test WHERE id = @id", factory.PrepareDbParameter("id", 2));
            // The asserted names Table0 and Table1 are how DbSession labels the result sets of a
            // multi-statement command.
            Assert.AreEqual(new[] { "Table0", "Table1" }, new[] { dataSet.Tables[0].TableName, dataSet.Tables[1].TableName });
            Assert.AreEqual(2, dataSet.Tables[0].Rows.Count);
            Assert.AreEqual("乙", dataSet.Tables[1].Rows[0]["name"]);
        }

        [Test]
        public void BeginTransCommitsOrRollsBack()
        {
            // 已关闭的连接由BeginTrans重新打开
            session.Close();
            // A commit followed by a rollback must leave exactly one row, and the second
            // transaction must not reuse the finished first one.
            DbTransaction transaction = session.BeginTrans();
            session.ExectuteNonQuery("INSERT INTO dbutils_test VALUES (1, 'commit')");
            transaction.Commit();

            transaction = session.BeginTrans();
            session.ExectuteNonQuery("INSERT INTO dbutils_test VALUES (2, 'rollback')");
            transaction.Rollback();

            // 已结束的事务不再交给后续命令
            Assert.AreEqual(1L, Count());
        }

        [Test]
        public void TransactionScopeKeepsOnlyCompletedWork()
        {
            session.Close();
            // Work done inside a completed scope is committed when the scope is disposed.
            using (TransactionScope scope = session.BeginTransactionScope())
            {
                session.ExectuteNonQuery("INSERT INTO dbutils_test VALUES (1, 'complete')");
                scope.Complete();
            }
            // 仍打开的连接登记到新的事务范围
            using (session.BeginTransactionScope())
            {
                // This scope is disposed without Complete, so this insert is rolled back and the
                // count stays at 1.
                session.ExectuteNonQuery("INSERT INTO dbutils_test VALUES (2, 'dispose')");
            }
            session.Close();

            Assert.AreEqual(1L, Count());
        }

        [Test]
        public void NullParameterValuesAreStoredAsNull()
        {
            // Four overloads, generic and non-generic and each with and without a direction, must
            // all map a null value to SQL NULL.
            DbParameter[] names = { factory.PrepareDbParameter<string>("name", null), factory.PrepareDbParameter<string>("name", ParameterDirection.Input, null),
                factory.PrepareDbParameter("name", null), factory.PrepareDbParameter("name", ParameterDirection.Input, null) };
            for (int i = 0; i < names.Length; i++)
            {
                // Ids 0 to 3 keep the primary key unique while every row's name comes from a
                // different overload.
                session.ExectuteNonQuery("INSERT INTO dbutils_test VALUES (@id, @name)", factory.PrepareDbParameter("id", i), names[i]);
            }

            Assert.AreEqual(4L, session.ExecuteScalar("SELECT count(*) FROM dbutils_test WHERE name IS NULL"));
        }

        [Test]
        public void OpenSessionWithAnotherConnectionStringUsesIt()
        {
            // Appending an Application Name to the factory's configured string gives a
            // distinguishable connection.
            using (DbSession other = factory.OpenSession(factory.ConnectionString + ";Application Name=LanmeNex.Tests"))
            {
                // PostgreSQL reports the connection's application_name, which proves the session
                // used the passed string and not the configured one.
                Assert.AreEqual("LanmeNex.Tests", other.ExecuteScalar("SELECT current_setting('application_name')"));
            }
        }
    }
}
