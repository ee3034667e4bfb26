namespace RenroLin.Entity.Protocol
{
    /// <summary>
    /// 报文协议类型
    /// </summary>
    public enum DatagramType
    {
        /// <summary>
        /// 延裕协议
        /// </summary>
        YanYu
    }
}
