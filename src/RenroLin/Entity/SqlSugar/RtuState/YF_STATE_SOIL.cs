using SqlSugar;

namespace RenroLin.Entity.SqlSugar.RtuState
{
    /// <summary>
    /// 土壤测站状态
    /// </summary>
    public class YF_STATE_SOIL
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public string OnlyId { get; set; }

        /// <summary>
        /// 登录ip
        /// </summary>
        public string SignIp { get; set; }

        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime SignTime { get; set; }

        /// <summary>
        /// 土壤时间
        /// </summary>
        public DateTime SoilTime { get; set; }

        /// <summary>
        /// 10厘米墒情
        /// </summary>
        public string SoilValue10 { get; set; }

        /// <summary>
        /// 20厘米墒情
        /// </summary>
        public string SoilValue20 { get; set; }

        /// <summary>
        /// 40厘米墒情
        /// </summary>
        public string SoilValue40 { get; set; }

        /// <summary>
        /// 土壤电压
        /// </summary>
        public double SoilVoitage { get; set; }

        /// <summary>
        /// 各深度墒情(不入库)
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public Soil_Data soil_Data { get; set; } = new Soil_Data();
    }
}
