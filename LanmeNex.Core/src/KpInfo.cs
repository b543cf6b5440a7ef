namespace LanmeNex.Core
{
    /// <summary>
    /// 开票机器信息
    /// </summary>
    public class KpInfo
    {
        /// <summary>
        /// 税号
        /// </summary>
        public string TaxCode { get; set; }

        /// <summary>
        /// 物理机器IP
        /// </summary>
        public string Machine { get; set; }
    }
}
