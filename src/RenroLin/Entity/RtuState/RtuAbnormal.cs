namespace RenroLin.Entity.RtuState
{
    /// <summary>
    /// 异常检测时间(小时)
    /// </summary>
    public class RtuAbnormal
    {
        /// <summary>
        /// 雨量
        /// </summary>
        public int RainAbnormalHour { get; set; }

        /// <summary>
        /// 水位
        /// </summary>
        public int WaterAbnormalHour { get; set; }

        /// <summary>
        /// 电压
        /// </summary>
        public int VoltageAbnormalHour { get; set; }
    }
}
