/*
 * Runs as a Windows service that exports and uploads data for each machine returned by
 * XxfpManager, on a repeating timer. OnStart reads the configuration and the registry flag
 * prtclient to choose the first delay. Each timer tick starts ProcessTask on a pool task, which
 * stops the timer, draws the next random interval, runs UploadTask and then restarts the timer.
 * The static CancellationTokenSource is cancelled by OnStop and passed down to each machine's
 * upload.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ServiceProcess;
using System.Timers;
using System.Threading.Tasks;
using log4net;
using LanmeNex.Core;
using LanmeNex.Core.Registry;
using System.Diagnostics;
using Microsoft.Win32;
using System.Reflection;

namespace LanmeNex.PrtServer
{
    public class PrtServer : ServiceBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PrtServer));

        private static readonly System.Timers.Timer m_TimerUpload = new System.Timers.Timer();

        private static readonly Object lockObj = new Object();
        static CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Read by TimerElapsed: it is false while ProcessTask holds the lock, so ticks that arrive
        /// during a run start nothing.
        /// </summary>
        private bool blnFinish = false;

        private ConfigInfo m_Info;

        /// <summary>
        /// Holds the registry value prtclient, read once in OnStart; 0 selects the 10-second first
        /// delay and makes ProcessTask write the mark after the first run.
        /// </summary>
        private int uploadFlag = 0;        

        private System.ComponentModel.IContainer components;

        public PrtServer()
        {
            InitializeComponent();
        }

        

        /// <summary>
        /// 服务启动，执行OnStart函数
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            Thread.Sleep(1000);
            blnFinish = true;        

            m_Info = XxfpManager.InitConfig();
            string outVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Bounds are in seconds, defaulting to 600 and 3600. Random.Next excludes the upper
            // bound, so the defaults give 600 to 3599 s. If intervalStart is greater than
            // intervalEnd, Next throws.
            int intervalStart = DataParse.ToSafeInt(m_Info.PrtInterval, 600);
            int intervalEnd = DataParse.ToSafeInt(m_Info.PrtIntervalEnd, 3600);

            Random random = new Random();

            uploadFlag = DataParse.ToSafeInt(RegisterHelper.GetValue(Microsoft.Win32.Registry.LocalMachine, uinvConst.RegStatics, "prtclient", 0));

            if (uploadFlag == 0)
            {
                // 10000 ms, so a service whose flag is still 0 makes its first upload after 10
                // seconds rather than after a random wait.
                m_TimerUpload.Interval = 10000;
            }
            else
                m_TimerUpload.Interval = random.Next(intervalStart, intervalEnd) * 1000;
            

            // With AutoReset true, the timer fires every Interval ms until it is stopped.
            m_TimerUpload.Elapsed += new ElapsedEventHandler(TimerElapsed);
            m_TimerUpload.AutoReset = true;
            m_TimerUpload.Start();
            Log.Info("PRT赤字发票上传，版本：" + outVersion + "，执行时间：" + (m_TimerUpload.Interval/1000) + "秒后执行");
        }


        private void ProcessTask(CancellationToken ct)
        {
            lock (lockObj)
            {
                // Stopping the timer and clearing blnFinish first keep later ticks from queuing
                // another run; the new Interval below takes effect at Start.
                m_TimerUpload.Stop();                
                blnFinish = false;
                try
                {       
                    int intervalStart = DataParse.ToSafeInt(m_Info.PrtInterval, 600);
                    int intervalEnd = DataParse.ToSafeInt(m_Info.PrtIntervalEnd, 3600);
                    Random random = new Random();
                    // With the defaults, Next(600, 3600) returning 1200 gives 1,200,000 ms, which
                    // is 20 minutes until the next run.
                    m_TimerUpload.Interval = random.Next(intervalStart, intervalEnd) * 1000;
                    Log.Info("下次执行间隔：" + (m_TimerUpload.Interval / 1000) + "秒");
                    Log.Info("开始执行赤字发票上传");
                    
                    System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
                    stopWatch.Start();
                    UploadTask(ct);
                    Log.Info("结束执行赤字发票上传");
                    stopWatch.Stop();
                    TimeSpan ts = stopWatch.Elapsed;
                    Log.Debug("方法耗时：" + ts.TotalMilliseconds + "毫秒");

                    // Writes the first-run-done mark only when the flag read at start was 0.
                    if (uploadFlag == 0)
                    {
                        RegisterHelper.SetValue(Microsoft.Win32.Registry.LocalMachine, uinvConst.RegStatics, "prtclient", "1");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                // This is reached after both success and a caught exception, so the timer restarts
                // and later ticks can run again.
                blnFinish = true;

                m_TimerUpload.Start();
            }
        }

        /// <summary>
        ///     发票上传处理
        /// </summary>
        /// <param name="ct"></param>
        private void UploadTask(CancellationToken ct)
        {
            // If the list is empty, the method logs an error and returns normally, so ProcessTask
            // still writes the first-run mark.
            List<KpInfo> listKp = XxfpManager.GetKpInfos();
            if (listKp.Count <= 0)
            {
                Log.Error("无机器信息！");
                return;
            }
            foreach(KpInfo kpInfo in listKp)
            {
                // A failure on one machine is logged with its TaxCode and Machine, and the loop
                // goes on to the next machine.
                try
                {                    
                    XxfpManager.SingleExportAndUpload(kpInfo, ct);
                }
                catch (Exception ex)
                {
                    Log.Error("机器：" + kpInfo.TaxCode + "，物理机器IP：" + kpInfo.Machine + "，发票赤字上传执行出错", ex);
                }
            }
        }

        /// <summary>
        /// 服务停止，执行OnStop函数
        /// </summary>
        protected override void OnStop()
        {
            m_TimerUpload.Stop();

            // Cancels the token passed to SingleExportAndUpload, then waits 2 seconds before
            // logging the stop.
            cts.Cancel();

            Thread.Sleep(2000);
            
            Log.Info("赤字发票服务停止");
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (blnFinish)
            {
                // The work runs on a pool task so the timer's Elapsed thread returns at once, and
                // the lock in ProcessTask serialises any tasks that do start.
                Task.Factory.StartNew(() => ProcessTask(cts.Token));
            }
        }

        

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "PrtServer";
        }
    }
}
