namespace RenroLin.Entity.RtuState
{
    /// <summary>
    /// 测速类型
    /// </summary>
    public enum SpeedType
    {
        /// <summary>
        /// 水位流量关系
        /// </summary>
        库容关系 = 1,

        /// <summary>
        /// 流速仪测流
        /// </summary>
        流速仪 = 2
    }
}
