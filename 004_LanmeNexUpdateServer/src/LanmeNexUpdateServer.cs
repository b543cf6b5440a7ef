/*
 * A Windows service that only logs its start and stop. At start it also logs the executing
 * assembly's version.
 */
using System.Reflection;
using System.ServiceProcess;
using log4net;

namespace LanmeNex.UpdateServer
{
    public class LanmeNexUpdateServer : ServiceBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LanmeNexUpdateServer));

        public LanmeNexUpdateServer()
        {
            // Must equal the ServiceName set in this project's ProjectInstaller, or the installed
            // service and the running one disagree.
            this.ServiceName = "LanmeNexUpdateServer";
        }

        /// <summary>
        /// 服务启动，执行OnStart函数
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Log.Info("更新服务启动，版本：" + Assembly.GetExecutingAssembly().GetName().Version);
        }

        /// <summary>
        /// 服务停止，执行OnStop函数
        /// </summary>
        protected override void OnStop()
        {
            Log.Info("更新服务停止");
        }
    }
}
