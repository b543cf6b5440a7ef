/*
 * Loads log4net settings from update.config next to the running assembly and watches that file for
 * changes, then runs one LanmeNexUpdateServer under the Windows service controller.
 */
using System.ServiceProcess;
using LanmeNex.UpdateServer;
using log4net.Config;
using System.IO;

namespace LanmeNex.UpdateServer
{
    static class Program
    {
        static void Main()
        {
              
		    string strConfig = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "update.config");
		    XmlConfigurator.ConfigureAndWatch(new FileInfo(strConfig));

            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			    { 
				    new LanmeNexUpdateServer() 
			    };
            // Blocks until the service has stopped.
            ServiceBase.Run(ServicesToRun);
            

        }
    }
}
