using SqlSugar;

namespace RenroLin.Entity.SqlSugar.RtuState
{
    /// <summary>
    /// 雨量水位测站状态
    /// </summary>
    public class YF_STATE_AW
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
        /// 雨量时间
        /// </summary>
        public DateTime RainTime { get; set; }

        /// <summary>
        /// 雨量
        /// </summary>
        public double RainValue { get; set; }

        /// <summary>
        /// 水位时间
        /// </summary>
        public DateTime WaterTime { get; set; }

        /// <summary>
        /// 水位
        /// </summary>
        public double WaterValue { get; set; }

        /// <summary>
        /// 电压时间
        /// </summary>
        public DateTime VoitageTime { get; set; }

        /// <summary>
        /// 电压
        /// </summary>
        public double VoitageValue { get; set; }
    }
}
