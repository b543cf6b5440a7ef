using log4net;
using System;
using System.Windows.Forms;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceProcess;
namespace VelbeNix
{
    public partial class FrmMain : System.Windows.Forms.Form
    {
        public FrmMain()
        {
        }
        private void button1_Click(object sender, EventArgs e)
        {
        }
        private static readonly log4net.ILog _log = default(log4net.ILog);
        /// <summary>
        /// Static, so it is shared by every FrmMain instance.
        /// </summary>
        private static bool flag = true;
        private void TestTimer()
        {
        }
        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread unless SynchronizingObject is
        /// set, so controls need Invoke here.
        /// </summary>
        private void TimerElapsed(Object sender, ElapsedEventArgs e)
        {
        }
        private void TaskEnd(Task<string> task)
        {
        }
        private void DoWork()
        {
        }
        private string TestUpload()
        {
            return default(string);
        }
        private void TestService()
        {
        }
        private bool ServiceIsExisted(string serviceName)
        {
            return true;
        }
        private FrmMain.Run myRun;
        private object synObj;
        /// <summary>
        /// Readonly, so only a constructor can assign it; one timer serves the form's whole
        /// lifetime.
        /// </summary>
        private readonly System.Timers.Timer m_TimerUpload;
        private System.ComponentModel.IContainer components = default(System.ComponentModel.IContainer);
        protected override void Dispose(bool disposing)
        {
        }
        private System.Windows.Forms.Button btnOk = default(System.Windows.Forms.Button);
        private System.Windows.Forms.TextBox textBox1 = default(System.Windows.Forms.TextBox);
        private void InitializeComponent()
        {
        }
        static FrmMain()
        {
            // A static readonly field can only be assigned here or in its initializer.
            _log = log4net.LogManager.GetLogger(typeof(FrmMain));
        }
        string BuildText()
        {
            return default(string);
        }
    }

    public class FrmStart : System.Windows.Forms.Form
    {
        public FrmStart()
        {
        }
        private System.ComponentModel.IContainer components = default(System.ComponentModel.IContainer);
        protected override void Dispose(bool disposing)
        {
        }
        private void InitializeComponent()
        {
        }
    }
}
