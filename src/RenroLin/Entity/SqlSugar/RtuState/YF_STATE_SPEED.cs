using SqlSugar;

namespace RenroLin.Entity.SqlSugar.RtuState
{
    /// <summary>
    /// 测速测站状态
    /// </summary>
    public class YF_STATE_SPEED
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public string OnlyId { get; set; }

        /// <summary>
        /// 测速类型
        /// </summary>
        public int SpeedType { get; set; }

        /// <summary>
        /// 登录ip
        /// </summary>
        public string SignIp { get; set; }

        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime SignTime { get; set; }

        /// <summary>
        /// 流速1
        /// </summary>
        public double Speed1 { get; set; }

        /// <summary>
        /// 流速2
        /// </summary>
        public double Speed2 { get; set; }

        /// <summary>
        /// 流速3
        /// </summary>
        public double Speed3 { get; set; }

        /// <summary>
        /// 流速4
        /// </summary>
        public double Speed4 { get; set; }

        /// <summary>
        /// 流速5
        /// </summary>
        public double Speed5 { get; set; }

        /// <summary>
        /// 测速时间
        /// </summary>
        public DateTime SpeedTime { get; set; }

        /// <summary>
        /// 当前水位
        /// </summary>
        public double CurrentWater { get; set; }

        /// <summary>
        /// 最终流量
        /// </summary>
        public double FinalFlow { get; set; }

        /// <summary>
        /// 测速电压
        /// </summary>
        public double SpeedVoitage { get; set; }
    }
}
