using SqlSugar;

namespace RenroLin.Entity.SqlSugar.WareData
{
    /// <summary>
    /// 墒情数据
    /// </summary>
    public class YF_DATA_SS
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
        /// 土壤类型
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public string TZ { get; set; }

        /// <summary>
        /// 深度
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public string DTBZ { get; set; }

        /// <summary>
        /// 墒情
        /// </summary>
        public double SOIL { get; set; }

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
