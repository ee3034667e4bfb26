namespace RenroLin.Entity.SqlSugar.RtuInfo
{
    /// <summary>
    /// 拦沙仪信息
    /// </summary>
    public class YF_LSY_INFO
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
        /// 起点距
        /// </summary>
        public double L { get; set; }

        /// <summary>
        /// 面积
        /// </summary>
        public double MJ { get; set; }

        /// <summary>
        /// 系数
        /// </summary>
        public double XS { get; set; }

        /// <summary>
        /// 流速
        /// </summary>
        public double LS { get; set; }
    }
}
