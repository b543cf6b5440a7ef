/*
 * A test window for uploading red-letter invoices. On a button click it reports whether the
 * Windows service LanmeNexPrtService is installed, then starts a 5-second timer. Each timer tick
 * may start one background upload pass, and the pass text is shown in a read-only text box.
 * blnFinish, guarded by synObj, keeps at most one pass running at a time. TaskEnd moves the pass
 * text onto the UI thread and clears the flag again. FrmStart is an invisible launcher form that
 * opens FrmMain and closes itself when FrmMain closes.
 */
using log4net;
using System;
using System.Windows.Forms;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Text;
using LanmeNex.Core;
namespace VelbeNix
{
    public partial class FrmMain : System.Windows.Forms.Form
    {
        public FrmMain()
        {
            InitializeComponent();
            synObj = new object();
            // myRun writes straight to textBox1, so it is called directly only from the UI thread.
            // Text from background tasks reaches it through Invoke in TaskEnd.
            myRun = text => textBox1.AppendText(text + Environment.NewLine);
            // Elapsed is raised on a thread-pool thread, not the UI thread. It fires every 5000 ms
            // until the timer is stopped, because AutoReset defaults to true.
            m_TimerUpload = new System.Timers.Timer(5000);
            m_TimerUpload.Elapsed += new ElapsedEventHandler(TimerElapsed);
        }
        /// <summary>
        /// 向textBox1写入一行；其他线程通过Invoke调用
        /// </summary>
        public delegate void Run(string text);
        private void button1_Click(object sender, EventArgs e)
        {
            TestService();
            TestTimer();
        }
        private static readonly log4net.ILog _log;
        private static bool blnFinish = true;
        private void TestTimer()
        {
            m_TimerUpload.Start();
            // Interval is a double in milliseconds, so 5000 / 1000 shows 5.
            myRun("定时测试上传已启动，间隔" + (m_TimerUpload.Interval / 1000) + "秒");
        }
        private void TimerElapsed(Object sender, ElapsedEventArgs e)
        {
            // Another task is started so the timer thread returns at once. DoWork decides whether
            // a pass really begins.
            Task.Factory.StartNew(DoWork);
        }
        private void TaskEnd(Task<string> task)
        {
            try
            {
                // The continuation runs off the UI thread, so the text is marshalled with Invoke.
                // TestUpload catches its own errors, so this catch mainly sees Invoke failing, for
                // example after the form's handle is gone.
                this.Invoke(myRun, task.Result);
            }
            catch (Exception ex)
            {
                _log.Error("测试上传结果显示异常", ex);
            }
            // The flag is cleared even when display failed. Without this, every later tick would
            // return early in DoWork and no further pass would run.
            blnFinish = true;
        }
        private void DoWork()
        {
            // 上一次测试上传未结束(blnFinish为false)时不再开始新的一次
            lock (synObj)
            {
                // The check and the set happen together under the lock, so two ticks arriving at
                // once cannot both start a pass. If a pass takes 12 s, the ticks at 5 s and 10 s
                // return here.
                if (!blnFinish)
                {
                    return;
                }
                blnFinish = false;
                // Only this continuation clears blnFinish again.
                Task<string>.Factory.StartNew(TestUpload).ContinueWith(TaskEnd);
            }
        }
        private string TestUpload()
        {
            try
            {
                return BuildText();
            }
            catch (Exception ex)
            {
                _log.Error("测试上传异常", ex);
                // The error is turned into the result text instead of an exception, so TaskEnd
                // still has a line to show.
                return DateTime.Now + " 测试上传异常：" + ex.Message;
            }
        }
        private void TestService()
        {
            try
            {
                myRun(ServiceIsExisted("LanmeNexPrtService") ? "打印服务LanmeNexPrtService已安装" : "打印服务LanmeNexPrtService未安装");
            }
            catch (Exception ex)
            {
                _log.Error("检测打印服务异常", ex);
                myRun("检测打印服务异常：" + ex.Message);
            }
        }
        private bool ServiceIsExisted(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController sc in services)
            {
                // This is an exact, case-sensitive comparison against each installed service's
                // name.
                if (sc.ServiceName == serviceName)
                {
                    return true;
                }
            }
            return false;
        }
        private FrmMain.Run myRun;
        private object synObj;
        private readonly System.Timers.Timer m_TimerUpload;
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.TextBox textBox1;
        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(12, 12);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.Location = new System.Drawing.Point(12, 41);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(560, 308);
            this.textBox1.TabIndex = 1;
            // 
            // FrmMain
            // 
            this.ClientSize = new System.Drawing.Size(584, 361);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.btnOk);
            this.Name = "FrmMain";
            this.Text = "赤字发票上传测试";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        static FrmMain()
        {
            _log = log4net.LogManager.GetLogger(typeof(FrmMain));
        }
        /// <summary>
        /// 按打印服务的方式执行一轮上传(配置、机器、逐台导出上传)，返回每台机器结果的文本
        /// </summary>
        string BuildText()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DateTime.Now + " 开始测试上传");
            // On every pass the configuration is loaded before the machine list is read.
            XxfpManager.InitConfig();
            List<KpInfo> listKp = XxfpManager.GetKpInfos();
            // An empty list still produces the start and end lines, with this note between them.
            if (listKp.Count <= 0)
            {
                sb.AppendLine("无机器信息！");
            }
            foreach (KpInfo kpInfo in listKp)
            {
                string strMachine = "机器：" + kpInfo.TaxCode + "，物理机器IP：" + kpInfo.Machine;
                // Each machine has its own try block, so one failing machine does not stop the
                // others.
                try
                {
                    // The return value is shown as the number of invoices. CancellationToken.None
                    // means the pass cannot be cancelled.
                    sb.AppendLine(strMachine + "，上传赤字发票" + XxfpManager.SingleExportAndUpload(kpInfo, CancellationToken.None) + "张");
                }
                catch (Exception ex)
                {
                    _log.Error(strMachine + "，发票赤字上传执行出错", ex);
                    sb.AppendLine(strMachine + "，发票赤字上传执行出错：" + ex.Message);
                }
            }
            sb.Append(DateTime.Now + " 结束测试上传");
            return sb.ToString();
        }
    }

    public class FrmStart : System.Windows.Forms.Form
    {
        public FrmStart()
        {
            InitializeComponent();
            // 启动窗体不显示，只打开FrmMain；FrmMain关闭时程序结束
            this.Shown += (sender, e) =>
            {
                this.Hide();
                FrmMain frmMain = new FrmMain();
                // FrmStart is the form given to Application.Run, so closing it ends the message
                // loop and the program.
                frmMain.FormClosed += (s, a) => this.Close();
                frmMain.Show();
            };
        }
        private System.ComponentModel.IContainer components = null;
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
            this.SuspendLayout();
            this.ClientSize = new System.Drawing.Size(1, 1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FrmStart";
            this.Opacity = 0D;
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.ResumeLayout(false);
        }
    }
}
