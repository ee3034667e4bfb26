using SqlSugar;

namespace RenroLin.Entity.SqlSugar.WareData
{
    /// <summary>
    /// 流速数据
    /// </summary>
    public class YF_DATA_LS
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string OnlyId { get; set; }

        /// <summary>
        /// 遥测站编码
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public string STCD { get; set; }

        /// <summary>
        /// 数据时间
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public DateTime YMDHM { get; set; }

        /// <summary>
        /// 到达时间
        /// </summary>
        public DateTime DOWNDATE { get; set; }

        /// <summary>
        /// 流速1
        /// </summary>
        public double LS1 { get; set; }

        /// <summary>
        /// 流速2
        /// </summary>
        public double LS2 { get; set; }

        /// <summary>
        /// 流速3
        /// </summary>
        public double LS3 { get; set; }

        /// <summary>
        /// 流速4
        /// </summary>
        public double LS4 { get; set; }

        /// <summary>
        /// 流速5
        /// </summary>
        public double LS5 { get; set; }

        /// <summary>
        /// 水位
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// 面积
        /// </summary>
        public double MJ { get; set; }

        /// <summary>
        /// 流量
        /// </summary>
        public double Q { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        public string DATATYPE { get; set; }

        /// <summary>
        /// 通讯方式
        /// </summary>
        public string NFOINDEX { get; set; }
    }
}
