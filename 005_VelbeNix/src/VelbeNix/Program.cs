using log4net;
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using VelbeNix.Properties;
namespace VelbeNix
{
    static class Program
    {
        private static readonly log4net.ILog _log = default(log4net.ILog);
        public static string AssemblyProduct
        {
            get
            {
                return default(string);
            }
        }
        [STAThread]
        static void Main()
        {
            // Resolved beside the program's assembly rather than the working directory.
            string logCfg =  System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                 q3uifC6dT931xg0UY6.Startup.Ushn1vyok(516));
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new System.IO.FileInfo(logCfg));
            // Must run before any window exists; SetCompatibleTextRenderingDefault throws
            // otherwise.
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            GlobalMutex();
            // Without a start form there is nothing to run, so exit with code 1.
            if (m_StartForm == null)
            {
                Environment.Exit(1);
            }
            System.Windows.Forms.Application.Run(m_StartForm);
            // Hidden first so the tray icon does not linger after the process ends.
            m_NotifyIcon.Visible = false;
            m_NotifyIcon = null;
        }
        private static FrmStart m_StartForm = default(FrmStart);
        internal static System.Windows.Forms.NotifyIcon m_NotifyIcon = default(System.Windows.Forms.NotifyIcon);
        static Program()
        {
            _log = log4net.LogManager.GetLogger(typeof(Program));
        }
        private static void GlobalMutex()
        {
        }
        private static System.Threading.Mutex m_Mutex = default(System.Threading.Mutex);
        private static void InitTaskBar()
        {
        }
    }
}
