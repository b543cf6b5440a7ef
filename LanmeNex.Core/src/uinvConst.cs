namespace LanmeNex.Core
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class uinvConst
    {
        /// <summary>
        /// 服务运行标记(prtclient)所在的注册表路径(HKLM下)
        /// </summary>
        public const string RegStatics = "SOFTWARE\\LanmeNex\\uinv\\Statics";
    }
}
