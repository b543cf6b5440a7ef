/*
 * Program entry point. It loads the log4net configuration from a file beside the executable and
 * uses a named global mutex to allow a single instance. The first instance shows a tray icon and
 * runs the message loop on the hidden FrmStart. Any later instance leaves m_StartForm null and
 * exits with code 1. After the loop ends, the tray icon is hidden.
 */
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
        private static readonly log4net.ILog _log;
        public static string AssemblyProduct
        {
            get
            {
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
                // If the attribute is missing this returns "". With AssemblyProduct("VelbeNix"),
                // the mutex name becomes "Global\\VelbeNix".
                return attributes.Length == 0 ? "" : ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
            }
        }
        [STAThread]
        static void Main()
        {
            string logCfg =  System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                 q3uifC6dT931xg0UY6.Startup.Ushn1vyok(516));
            // ConfigureAndWatch also reloads the logging settings whenever that file changes.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(new System.IO.FileInfo(logCfg));
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            GlobalMutex();
            if (m_StartForm == null)
            {
                Environment.Exit(1);
            }
            System.Windows.Forms.Application.Run(m_StartForm);
            // The icon is hidden explicitly so it does not stay in the notification area after the
            // process ends.
            m_NotifyIcon.Visible = false;
            m_NotifyIcon = null;
        }
        private static FrmStart m_StartForm;
        internal static System.Windows.Forms.NotifyIcon m_NotifyIcon;
        static Program()
        {
            _log = log4net.LogManager.GetLogger(typeof(Program));
        }
        private static void GlobalMutex()
        {
            bool createdNew;
            // The "Global\\" prefix places the name in the machine-wide namespace, so instances in
            // other sessions see it too. The mutex is kept in a static field while the program
            // runs.
            m_Mutex = new System.Threading.Mutex(true, "Global\\" + AssemblyProduct, out createdNew);
            // 只有第一个实例显示托盘图标和启动窗体；再次启动时m_StartForm为空，Main随即退出
            if (createdNew)
            {
                InitTaskBar();
                m_StartForm = new FrmStart();
            }
            else
            {
                _log.Info("程序已在运行");
            }
        }
        private static System.Threading.Mutex m_Mutex;
        private static void InitTaskBar()
        {
            m_NotifyIcon = new System.Windows.Forms.NotifyIcon();
            // Prt is the icon resource loaded through Resources.ResourceManager.
            m_NotifyIcon.Icon = Resources.Prt;
            m_NotifyIcon.Text = AssemblyProduct;
            m_NotifyIcon.Visible = true;
        }
    }
}
