/*
 * Converts loosely typed values to int without throwing. The value's ToString text goes through
 * int.TryParse, so "12" gives 12, while null, "abc" or "12.5" give the default.
 */
namespace LanmeNex.Core
{
    /// <summary>
    /// 数据转换
    /// </summary>
    public static class DataParse
    {
        /// <summary>
        /// 转换为int，不能转换时返回0
        /// </summary>
        public static int ToSafeInt(object value)
        {
            return ToSafeInt(value, 0);
        }

        /// <summary>
        /// 转换为int，不能转换时返回默认值
        /// </summary>
        public static int ToSafeInt(object value, int defaultValue)
        {
            int result;
            // The null check comes first, so value.ToString() is never called on null.
            return value != null && int.TryParse(value.ToString(), out result) ? result : defaultValue;
        }
    }
}
