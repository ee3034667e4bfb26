namespace RenroLin.Currency
{
    /// <summary>
    /// 系统工具类
    /// </summary>
    public class SystemUtil
    {
        /// <summary>
        /// 最小有效时间，早于它的时间显示为空
        /// </summary>
        public static readonly DateTime MinTime = new DateTime(2000, 1, 1);

        /// <summary>
        /// 时间显示格式
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 站码和端口组成唯一标识
        /// </summary>
        /// <param name="stid">站码</param>
        /// <param name="port">端口</param>
        /// <returns></returns>
        public static string GetOnly(string stid, int port)
        {
            return $"{stid}_{port}";
        }

        /// <summary>
        /// 唯一标识拆分为站码和端口
        /// </summary>
        /// <param name="OnlyId">唯一标识</param>
        /// <returns>{ 站码, 端口 }</returns>
        public static string[] GetStidAndPort(string OnlyId)
        {
            int pos = OnlyId.LastIndexOf('_');
            return new string[] { OnlyId.Substring(0, pos), OnlyId.Substring(pos + 1) };
        }

        /// <summary>
        /// 高位地址和低位地址组成站码
        /// </summary>
        /// <param name="stid">高位地址</param>
        /// <param name="kdAdd">低位地址</param>
        /// <returns></returns>
        public static int ChangeToStid(int stid, int kdAdd)
        {
            return stid * 0x100 + kdAdd;
        }
    }
}
