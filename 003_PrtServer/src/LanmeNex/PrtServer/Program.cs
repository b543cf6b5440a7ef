/*
 * Sets up log4net from conf/log.xml in the executable's folder and watches that file so logging
 * changes apply while running. It then hands one PrtServer instance to the Windows service control
 * manager, and ServiceBase.Run blocks until the service ends.
 */
using System.ServiceProcess;
using log4net;
using System.IO;
using System.Reflection;

namespace LanmeNex.PrtServer
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            string fileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "conf/log.xml");

            log4net.Config.XmlConfigurator.ConfigureAndWatch(new System.IO.FileInfo(fileName));

            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            { 
                new PrtServer()
            };

            ServiceBase.Run(ServicesToRun);
        }
    }
}
