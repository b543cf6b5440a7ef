/*
 * Registers the print service with the Windows service installer, which Install.exe and
 * InstallUtil pick up through the RunInstaller attribute. It runs the service as LocalSystem and
 * starts it automatically at boot.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace LanmeNex.PrtServer
{
    /// <summary>
    /// 服务安装程序：Install.exe 从这里读取服务名 LanmeNexPrtService
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            serviceInstaller = new ServiceInstaller();
            // InstallTests expects this exact name from LanmeNex.PrtServer.exe, so renaming it
            // breaks installation lookups.
            serviceInstaller.ServiceName = "LanmeNexPrtService";
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            // Both installers must be in the collection: the process installer supplies the
            // account, and the service installer supplies the name and start mode.
            Installers.AddRange(new Installer[] { serviceProcessInstaller, serviceInstaller });
        }
    }
}
