/*
 * Shared test helpers. Seed resets the kpinfo and xxfp tables and fills them with invoicing
 * machines and invoices. StartUploadServer launches UploadServer.exe under Mono on the port of the
 * configured UploadUrl, writing into a fresh upload directory. Uploaded reads back what was posted
 * for a tax code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LanmeNex.DBUtils;

namespace LanmeNex.Tests
{
    /// <summary>
    /// 测试用：数据库中的开票机器与发票，以及上传服务器替身(stubs/UploadServer，端口取配置的上传地址)
    /// </summary>
    static class TestData
    {
        /// <summary>
        /// The test assembly's directory, where the built executables and log files are expected.
        /// </summary>
        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string UploadDir = Path.Combine(BinDir, "test-uploads");

        /// <summary>
        /// 清空并写入机器与发票；invoices 每项为 "税号,发票号码,金额"
        /// </summary>
        public static void Seed(string[] machines, params string[] invoices)
        {
            DbSessionFactory factory = new DbSessionFactory(DbProviderType.PostgreSQL);
            DbSession session = factory.OpenSession();
            // Both tables are emptied first, so each Seed call fully replaces the previous data.
            session.ExectuteNonQuery("DELETE FROM xxfp; DELETE FROM kpinfo;");
            foreach (string machine in machines)
            {
                // Every seeded machine gets the fixed IP 127.0.0.1.
                session.ExectuteNonQuery("INSERT INTO kpinfo (taxcode, machine) VALUES (@taxcode, '127.0.0.1')",
                    factory.PrepareDbParameter("taxcode", machine));
            }
            foreach (string invoice in invoices)
            {
                // For example, "91330100A,A002,-50.00" splits into the tax code, the invoice
                // number "A002" and the amount -50.00. A leading comma gives an empty tax code.
                string[] fields = invoice.Split(',');
                session.ExectuteNonQuery("INSERT INTO xxfp (taxcode, fphm, je) VALUES (@taxcode, @fphm, @je)",
                    factory.PrepareDbParameter("taxcode", fields[0]), factory.PrepareDbParameter("fphm", fields[1]),
                    factory.PrepareDbParameter("je", decimal.Parse(fields[2])));
            }
            session.Close();
        }

        public static Process StartUploadServer()
        {
            if (Directory.Exists(UploadDir))
            {
                // Deleting earlier uploads lets Uploaded return null for any tax code not posted
                // in this test.
                Directory.Delete(UploadDir, true);
            }
            // The port comes from the UploadUrl setting, so the server listens where XxfpManager
            // posts. The directory is quoted because it may contain spaces.
            Process process = Process.Start(new ProcessStartInfo("mono", "UploadServer.exe " + new Uri(System.Configuration.ConfigurationManager.AppSettings["UploadUrl"]).Port + " \"" + UploadDir + "\"")
            {
                WorkingDirectory = BinDir,
                UseShellExecute = false
            });
            // A fixed 1.5-second pause gives the listener time to start before tests post to it.
            Thread.Sleep(1500);
            return process;
        }

        public static string Uploaded(string taxCode)
        {
            string file = Path.Combine(UploadDir, taxCode + ".txt");
            // Returns null when nothing was uploaded for that tax code.
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }
    }
}
