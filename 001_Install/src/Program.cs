/*
 * Installs or uninstalls two Windows services and returns a bit-style error code. The services
 * come from two executables in this program's own folder, and the action is chosen by the first
 * command-line argument. Main drives the work through SetupTools. SetupTools reads each service's
 * name by reflection over the executable, checks the name against the service control manager, and
 * then runs the framework installers or starts and stops the service. Each step is written to a
 * daily log file in the same folder through WriteLog.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Configuration.Install;
using Microsoft.Win32;

namespace Install
{
    /// <summary>
    /// Entry point. Each service is handled in its own try block, so a failure with the first
    /// service never stops work on the second.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {

            #region  1、参数检测

            // With no arguments nothing is touched and -1 is returned. An argument other than
            // "install" or "uninstall" falls through both branches and returns 0.
            if (args.Length < 1)
            {
                return -1;
            }
            #endregion

            #region  2、执行安装或卸载

            // PrintService服务文件路径
            string prtServicePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                            "LanmeNex.PrtServer.exe");
            // PrintUpdateService服务文件路径
            string prtUpdateServicePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                "LanmeNex.UpdateServer.exe");
            // The result stays 0 on full success. Failures set or add -1, -2, -4, -8 or -16 as
            // flags. For example, if the first service installs but fails to start (-1) and the
            // second service fails to install (-8), Main returns -9.
            int result = 0;
            // 安装
            if (args[0].Equals("install"))
            {
                // 安装打印服务
                try
                {
                    // The start attempt is nested inside the install try block, so a service that
                    // failed to install is never started.
                    WriteLog.WriteErrorLog("开始安装NuoNuoPrtService服务...");
                    SetupTools.InstallService(prtServicePath);
                    WriteLog.WriteErrorLog("服务NuoNuoPrtService安装成功!");
                    Thread.Sleep(1000);
                    try
                    {
                        WriteLog.WriteErrorLog("启动NuoNuoPrtService服务...");
                        SetupTools.RunService("LanmeNexPrtService");
                        WriteLog.WriteErrorLog("服务NuoNuoPrtService启动成功!");
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        WriteLog.WriteErrorLog("启动NuoNuoPrtService服务异常:" + ex.ToString());
                        // This is a plain assignment, not an addition, which is correct only
                        // because result is still 0 at this point.
                        result = -1; // 只是标志位
                    }
                }
                catch (Exception ex)
                {
                    WriteLog.WriteErrorLog("安装NuoNuoPrtService服务异常:" + ex.ToString());
                    result = -2; // 只是标志位
                }
                // 安装打印更新服务
                try
                {
                    WriteLog.WriteErrorLog("开始安装NuoNuoUpdateServer服务...");
                    SetupTools.InstallService(prtUpdateServicePath);
                    WriteLog.WriteErrorLog("服务NuoNuoUpdateServer安装成功!");
                    Thread.Sleep(1000);
                    try
                    {
                        WriteLog.WriteErrorLog("启动NuoNuoUpdateServer服务...");
                        SetupTools.RunService("LanmeNexUpdateServer");
                        WriteLog.WriteErrorLog("服务NuoNuoUpdateServer启动成功!");
                    }
                    catch (Exception ex)
                    {
                        WriteLog.WriteErrorLog("启动NuoNuoUpdateServer服务异常:" + ex.ToString());
                        // Errors for the second service are added to any earlier value rather than
                        // replacing it, so the first service's flag is kept.
                        result = -4 + result;
                    }
                }
                catch (Exception ex)
                {
                    WriteLog.WriteErrorLog("安装NuoNuoUpdateServer服务异常:" + ex.ToString());
                    result = -8 + result;
                }
            }
                // 卸载
            else if (args[0].Equals("uninstall"))
            {
                // 卸载打印服务
                try
                {
                    // The service is stopped before it is uninstalled. If stopping throws, for
                    // example because the service is not registered, the uninstall step for that
                    // service is skipped.
                    WriteLog.WriteErrorLog("开始停止NuoNuoPrtService服务...");
                    SetupTools.StopService("LanmeNexPrtService");
                    WriteLog.WriteErrorLog("服务NuoNuoPrtService停止成功!");
                    Thread.Sleep(2000);
                    try
                    {
                        WriteLog.WriteErrorLog("卸载NuoNuoPrtService服务...");
                        SetupTools.UninstallService(prtServicePath);
                        WriteLog.WriteErrorLog("服务NuoNuoPrtService卸载成功!");
                        Thread.Sleep(1000);
                    }
                    catch (Exception ex)
                    {
                        WriteLog.WriteErrorLog("卸载NuoNuoPrtService服务异常:" + ex.ToString());
                        result = -1; // 只是标志位
                    }
                }
                catch (Exception ex)
                {
                    WriteLog.WriteErrorLog("停止NuoNuoPrtService服务异常:" + ex.ToString());
                    result = -2; // 只是标志位
                }
                // 卸载打印更新服务
                try
                {
                    WriteLog.WriteErrorLog("开始停止NuoNuoUpdateServer服务...");
                    SetupTools.StopService("LanmeNexUpdateServer");
                    WriteLog.WriteErrorLog("服务NuoNuoUpdateServer停止成功!");
                    Thread.Sleep(2000);
                    try
                    {
                        WriteLog.WriteErrorLog("卸载NuoNuoUpdateServer服务...");
                        SetupTools.UninstallService(prtUpdateServicePath);
                        WriteLog.WriteErrorLog("服务NuoNuoUpdateServer卸载成功!");
                    }
                    catch (Exception ex)
                    {
                        WriteLog.WriteErrorLog("卸载NuoNuoUpdateServer服务异常:" + ex.ToString());
                        result = -4 + result;
                    }
                }
                catch (Exception ex)
                {
                    WriteLog.WriteErrorLog("停止NuoNuoUpdateServer服务异常:" + ex.ToString());
                    result = -8 + result;
                }
                // Process cleanup runs after both services, whether or not they were removed.
                try
                {
                    WriteLog.WriteErrorLog("开始清理进程...");
                    SetupTools.KillProcesses();
                    WriteLog.WriteErrorLog("进程清理完成!");
                }
                catch (Exception ex)
                {
                    WriteLog.WriteErrorLog("进程清理异常:" + ex.ToString());
                    result = -16 + result;
                }
            }
            return result;

            #endregion
        }
    }

    /// <summary>
    /// 安装服务
    /// </summary>
    public class SetupTools
    {
        /// <summary>
        /// Throws before doing anything if the file declares no service name or if a service with
        /// that name already exists. TransactedInstaller rolls back every installer it holds if any
        /// one of them fails.
        /// </summary>
        public static void InstallService(string serviceFileName)
        {
            string[] cmdline = { };
            string serviceName = GetServiceName(serviceFileName);
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new Exception("指定文件不是Windows服务!");
            }
            if (ServiceIsExisted(serviceName))
            {
                throw new Exception("服务已存在!");
            }
            // 安装服务
            TransactedInstaller transactedInstaller = new TransactedInstaller();
            // The empty command line passes no installer options to the service assembly.
            AssemblyInstaller assemblyInstaller = new AssemblyInstaller(serviceFileName, cmdline);
            transactedInstaller.Installers.Add(assemblyInstaller);
            transactedInstaller.Install(new Hashtable());
        }

        /// <summary>
        /// Mirrors InstallService, but requires that the service already exists.
        /// </summary>
        public static void UninstallService(string serviceFileName)
        {
            string[] cmdline = { };
            string serviceName = GetServiceName(serviceFileName);
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new Exception("指定文件不是Windows服务!");
            }
            if (!ServiceIsExisted(serviceName))
            {
                throw new Exception("服务不存在!");
            }
            TransactedInstaller transactedInstaller = new TransactedInstaller();
            AssemblyInstaller assemblyInstaller = new AssemblyInstaller(serviceFileName, cmdline);
            transactedInstaller.Installers.Add(assemblyInstaller);
            transactedInstaller.Uninstall(null);
        }

        /// <summary>
        /// Works on a snapshot of all running processes and kills those whose name starts with
        /// either prefix.
        /// </summary>
        public static void KillProcesses()
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                // Failures to kill these processes are swallowed.
                if (process.ProcessName.StartsWith("VelbeNix"))  // 打印服务进程
                {
                    try
                    {
                        process.Kill();
                    }
                    catch { }
                }
                // No catch here, so a failed kill ends the loop and the exception reaches Main,
                // which adds -16.
                if (process.ProcessName.StartsWith("PrtUpdate"))  // 更新进程
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// A missing service throws. A service that is already running or start-pending is left
        /// alone and the method returns at once.
        /// </summary>
        public static void RunService(string serviceName)
        {
            if (!ServiceIsExisted(serviceName))
            {
                throw new Exception("服务不存在!");
            }
            using (ServiceController control = new ServiceController(serviceName))
            {
                control.Refresh();
                // Refresh above makes this status check use current data instead of a cached
                // value.
                if (control.Status != ServiceControllerStatus.Running && control.Status != ServiceControllerStatus.StartPending)
                {
                    control.Start();
                    // Blocks for up to 180 seconds. If the service is not Running by then,
                    // WaitForStatus throws a timeout exception, which Main logs as a start
                    // failure.
                    control.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(180));
                    control.Close();
                }
            }
        }

        /// <summary>
        /// A service in any state other than Running, including StopPending, is not asked to stop
        /// and the method returns without waiting.
        /// </summary>
        public static void StopService(string serviceName)
        {
            if (!ServiceIsExisted(serviceName))
            {
                throw new Exception("服务不存在!");
            }
            using (ServiceController control = new ServiceController(serviceName))
            {
                control.Refresh();
                if (control.Status == ServiceControllerStatus.Running)
                {
                    control.Stop();
                    // The wait is limited to 180 seconds, and a timeout throws back to the caller.
                    control.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(180));
                    control.Close();
                }
            }
        }

        /// <summary>
        /// Loads the executable as an assembly into this process and finds a class whose direct
        /// base type is Installer. It then looks for a field of type ServiceInstaller on that
        /// class, creates an instance of the class, and reads the ServiceName from that field's
        /// value.
        /// </summary>
        private static string GetServiceName(string serviceFileName)
        {
            Assembly assembly = Assembly.LoadFrom(serviceFileName);
            Type[] types = assembly.GetTypes();    // 获取包含的类型
            foreach (Type type in types)
            {
                // Only a direct subclass matches. A class that inherits from Installer through an
                // intermediate class is skipped.
                if (type.IsClass && type.BaseType == typeof(Installer)) // 找到继承Installer的类
                {
                    FieldInfo[] fieldInfos = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public |
                                                            BindingFlags.Instance | BindingFlags.Static);   // 获取字段
                    foreach (FieldInfo fieldInfo in fieldInfos)
                    {
                        if (fieldInfo.FieldType == typeof(ServiceInstaller))
                        {
                            // The instance comes from the parameterless constructor, so the field
                            // holds whatever that constructor or a field initializer assigns to
                            // it.
                            ServiceInstaller si = (ServiceInstaller)fieldInfo.GetValue(Activator.CreateInstance(type));  // 获取服务安装程序
                            return si.ServiceName;  // 获取服务名称
                        }
                    }
                }
            }
            // An empty string tells the callers that no service was found, and they turn it into
            // an exception.
            return "";
        }

        /// <summary>
        /// Compares service names with an exact, case-sensitive match against every service
        /// registered on the machine.
        /// </summary>
        private static bool ServiceIsExisted(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController sc in services)
            {
                if (sc.ServiceName == serviceName)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 写日志类
    /// </summary>
    public static class WriteLog
    {
        /// <summary>
        /// 写log日志
        /// </summary>
        /// <param name="ErrInfo"></param>
        public static void WriteErrorLog(string ErrInfo)
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // A new file is used each calendar day. Its name is the local date in yyyy-MM-dd form
            // with a .Log extension, for example 2024-03-05.Log.
            string ErrFile = Path.Combine(path, DateTime.Now.ToString("yyyy-MM-dd") + ".Log");
            //创建文件流，然后让它来自动创建文件没然后向文件中写入内容。
            if (!File.Exists(ErrFile))
            {
                // The create and append branches write the same layout: a blank line, the current
                // time, a blank line, a line of asterisks, and then the message.
                using (FileStream fsWrite = new FileStream(ErrFile, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fsWrite, Encoding.Default))
                    {
                        sw.WriteLine("");
                        sw.WriteLine(DateTime.Now);
                        sw.WriteLine();
                        sw.WriteLine("****************************************************************************************");
                        sw.WriteLine(ErrInfo);
                    }
                }
            }
            else
            {
                // Opening in Append mode puts each entry after the earlier ones, so the log grows
                // in call order.
                using (FileStream fsWrite = new FileStream(ErrFile, FileMode.Append, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fsWrite, Encoding.Default))
                    {
                        sw.WriteLine("");
                        sw.WriteLine(DateTime.Now);
                        sw.WriteLine();
                        sw.WriteLine("****************************************************************************************");
                        sw.WriteLine(ErrInfo);
                    }
                }
            }
        }
    }


}
