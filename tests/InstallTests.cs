/*
 * End-to-end checks of the Install tool, run under Mono from the build directory. One test reads
 * each built service's name through Install's private GetServiceName. The other starts VelbeNix,
 * runs "Install.exe uninstall", and expects VelbeNix to exit and the day's log to end with the
 * cleanup message. Unix exit statuses are 8-bit, so a code of -10 arrives as 246, and casting it
 * to sbyte restores -10.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using NUnit.Framework;

namespace LanmeNex.Tests
{
    [TestFixture]
    public class InstallTests
    {
        [TestCase("LanmeNex.PrtServer.exe", "LanmeNexPrtService")]
        [TestCase("LanmeNex.UpdateServer.exe", "LanmeNexUpdateServer")]
        public void ServiceNameIsReadFromTheBuiltService(string file, string serviceName)
        {
            // GetServiceName is private static, so it is reached through reflection and invoked
            // with no instance.
            MethodInfo getServiceName = typeof(Install.SetupTools).GetMethod("GetServiceName", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.AreEqual(serviceName, getServiceName.Invoke(null, new object[] { Path.Combine(TestData.BinDir, file) }));
        }

        [Test]
        public void UninstallEndsRunningVelbeNixAndLogsTheCleanup()
        {
            // 以名为 VelbeNix 的启动器运行(见 VelbeNix.csproj)，进程名与 Windows 下相同
            Process velbeNix = Process.Start(new ProcessStartInfo(Path.Combine(TestData.BinDir, "VelbeNix"), "VelbeNix.exe")
            {
                WorkingDirectory = TestData.BinDir,
                UseShellExecute = false
            });
            // A fixed 3-second wait gives VelbeNix time to start before the test checks it is
            // still running.
            Thread.Sleep(3000);
            Assert.IsFalse(velbeNix.HasExited, "VelbeNix 未能启动");

            Process install = Process.Start(new ProcessStartInfo("mono", "Install.exe uninstall")
            {
                WorkingDirectory = TestData.BinDir,
                UseShellExecute = false
            });
            install.WaitForExit();

            // Uninstall must end the running VelbeNix process within 5 seconds.
            Assert.IsTrue(velbeNix.WaitForExit(5000));
            // The log file is named after today's date in yyyy-MM-dd form, with the .Log
            // extension, in the build directory.
            string log = File.ReadAllText(Path.Combine(TestData.BinDir, DateTime.Now.ToString("yyyy-MM-dd") + ".Log"), System.Text.Encoding.Default);
            StringAssert.EndsWith("进程清理完成!", log.Trim());
            // 本机没有服务控制管理器：两个服务的停止都失败(-2 + -8)，清理照常执行
            Assert.AreEqual(-10, (sbyte)install.ExitCode);
        }
    }
}
