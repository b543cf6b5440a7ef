/*
 * Runs the red-letter invoice export. InitConfig must be called first, because it fills the shared
 * static m_Config that the other methods read for the database type and the upload URL. GetKpInfos
 * lists the invoicing machines ordered by tax code. For each machine, SingleExportAndUpload
 * selects that tax code's negative-amount invoices, turns them into CSV-like lines and POSTs them
 * to UploadUrl. Each call opens its own database session from a new DbSessionFactory.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Net;
using System.Text;
using System.Threading;
using log4net;
using LanmeNex.DBUtils;

namespace LanmeNex.Core
{
    /// <summary>
    /// 销项发票：配置、开票机器、赤字发票导出与上传
    /// </summary>
    public static class XxfpManager
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(XxfpManager));

        /// <summary>
        /// InitConfig读取的配置，开票机器与发票的读取和上传都按此配置
        /// </summary>
        private static ConfigInfo m_Config;

        /// <summary>
        /// 从程序配置文件(appSettings)读取服务配置
        /// </summary>
        public static ConfigInfo InitConfig()
        {
            // Enum.Parse throws if the DbType key is missing or is not a DbProviderType name. The
            // interval settings stay as raw strings for callers to parse.
            m_Config = new ConfigInfo
            {
                PrtInterval = ConfigurationManager.AppSettings["PrtInterval"],
                PrtIntervalEnd = ConfigurationManager.AppSettings["PrtIntervalEnd"],
                UploadUrl = ConfigurationManager.AppSettings["UploadUrl"],
                DbType = (DbProviderType)Enum.Parse(typeof(DbProviderType), ConfigurationManager.AppSettings["DbType"])
            };
            return m_Config;
        }

        /// <summary>
        /// 从数据库读取开票机器
        /// </summary>
        public static List<KpInfo> GetKpInfos()
        {
            List<KpInfo> listKp = new List<KpInfo>();
            DataTable dataTable = new DbSessionFactory(m_Config.DbType).OpenSession()
                .ExecuteDataTable("SELECT taxcode, machine FROM kpinfo ORDER BY taxcode");
            foreach (DataRow row in dataTable.Rows)
            {
                // Columns go through ToString, so a NULL column becomes an empty string rather
                // than null.
                listKp.Add(new KpInfo { TaxCode = row["taxcode"].ToString(), Machine = row["machine"].ToString() });
            }
            return listKp;
        }

        /// <summary>
        /// 导出一台机器的赤字发票(金额为负)并上传，返回上传张数；上传失败时抛出异常
        /// </summary>
        public static int SingleExportAndUpload(KpInfo kpInfo, CancellationToken ct)
        {
            DbSessionFactory factory = new DbSessionFactory(m_Config.DbType);
            // The tax code is passed as a parameter, not spliced into the SQL. Only rows with je <
            // 0 are selected, ordered by invoice number.
            DataTable dataTable = factory.OpenSession().ExecuteDataTable(
                "SELECT fphm, je FROM xxfp WHERE taxcode = @taxcode AND je < 0 ORDER BY fphm",
                factory.PrepareDbParameter("taxcode", kpInfo.TaxCode));
            // With no red-letter invoices the method returns 0 and sends no request at all.
            if (dataTable.Rows.Count == 0)
            {
                Log.Info("机器：" + kpInfo.TaxCode + "，无赤字发票");
                return 0;
            }

            StringBuilder sb = new StringBuilder();
            foreach (DataRow row in dataTable.Rows)
            {
                // Each invoice becomes one line of the form "invoice number,amount", for example
                // A002,-50.00.
                sb.AppendLine(row["fphm"] + "," + row["je"]);
            }

            // Cancellation is checked only here, after the query and before the upload, so a
            // request already started is never interrupted.
            if (ct.IsCancellationRequested)
            {
                Log.Info("机器：" + kpInfo.TaxCode + "，任务已取消，未上传");
                return 0;
            }

            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                // UploadString sends a POST with the body as UTF-8 text. A non-success HTTP status
                // throws a WebException that propagates to the caller, so the success log and the
                // count are reached only after a completed upload.
                client.UploadString(m_Config.UploadUrl + "?taxcode=" + Uri.EscapeDataString(kpInfo.TaxCode), sb.ToString());
            }
            Log.Info("机器：" + kpInfo.TaxCode + "，赤字发票上传成功：" + dataTable.Rows.Count + "张");
            return dataTable.Rows.Count;
        }
    }
}
