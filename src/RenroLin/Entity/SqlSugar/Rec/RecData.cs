using RenroLin.Currency;

namespace RenroLin.Entity.SqlSugar.Rec
{
    /// <summary>
    /// 一条收发报文
    /// </summary>
    public class RecData
    {
        /// <summary>
        /// 收发时间
        /// </summary>
        public DateTime RecTime { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 客户端ip
        /// </summary>
        public string ClientIp { get; set; }

        /// <summary>
        /// 接收或发送
        /// </summary>
        public string RecType { get; set; }

        /// <summary>
        /// 报文内容
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 报文日志行
        /// </summary>
        /// <returns></returns>
        public string ToMessString()
        {
            return $"{RecTime.ToString(SystemUtil.DateTimeFormat)} [{Port}] {ClientIp} {RecType}:{Message}";
        }
    }
}
