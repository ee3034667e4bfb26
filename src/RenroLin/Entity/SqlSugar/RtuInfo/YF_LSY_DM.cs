namespace RenroLin.Entity.SqlSugar.RtuInfo
{
    /// <summary>
    /// 拦沙仪段面信息
    /// </summary>
    public class YF_LSY_DM
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string OnlyId { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 高程
        /// </summary>
        public double H { get; set; }

        /// <summary>
        /// 起点距
        /// </summary>
        public double L { get; set; }
    }
}
