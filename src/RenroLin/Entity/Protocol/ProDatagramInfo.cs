namespace RenroLin.Entity.Protocol
{
    /// <summary>
    /// 待解析的报文
    /// </summary>
    public class ProDatagramInfo
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string OnlyId { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 报文内容
        /// </summary>
        public string DataStr { get; set; }

        /// <summary>
        /// 协议类型
        /// </summary>
        public DatagramType DatagramType { get; set; }
    }
}
