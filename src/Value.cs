namespace Common
{
    /// <summary>
    /// 值判断
    /// </summary>
    public class Value
    {
        /// <summary>
        /// 判断字符串是否有内容（非null且非空）
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsStr(string str)
        {
            return !string.IsNullOrEmpty(str);
        }
    }
}
