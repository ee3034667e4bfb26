namespace RenroLin.Entity.SqlSugar.RtuInfo
{
    /// <summary>
    /// 上报流域下游水位流量关系
    /// </summary>
    public class ST_ZQRLSYN_B
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string OnlyId { get; set; }

        /// <summary>
        /// 点序号
        /// </summary>
        public int PTNO { get; set; }

        /// <summary>
        /// 水位
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// 流量
        /// </summary>
        public double Q { get; set; }
    }
}
