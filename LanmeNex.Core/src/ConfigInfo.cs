using LanmeNex.DBUtils;

namespace LanmeNex.Core
{
    /// <summary>
    /// 服务配置信息
    /// </summary>
    public class ConfigInfo
    {
        /// <summary>
        /// 执行间隔起始(秒)
        /// </summary>
        public string PrtInterval { get; set; }

        /// <summary>
        /// 执行间隔结束(秒)
        /// </summary>
        public string PrtIntervalEnd { get; set; }

        /// <summary>
        /// 赤字发票上传地址
        /// </summary>
        public string UploadUrl { get; set; }

        /// <summary>
        /// 数据库类型，连接字符串按此类型从配置文件读取
        /// </summary>
        public DbProviderType DbType { get; set; }
    }
}
