using SqlSugar;

namespace RenroLin.Entity.SqlSugar.WareData
{
    /// <summary>
    /// 固态雨量数据
    /// </summary>
    public class YF_RAM_AUT
    {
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
        /// 原始数据
        /// </summary>
        public double DATA { get; set; }

        /// <summary>
        /// 时段雨量
        /// </summary>
        public double DTRN { get; set; }

        /// <summary>
        /// 天气
        /// </summary>
        public string WTH { get; set; }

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
