namespace RenroLin.Entity.RtuState
{
    /// <summary>
    /// 雨量水位界面行
    /// </summary>
    public class RainWaterRtuData
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string OnlyId { get; set; }

        /// <summary>
        /// 测站名称
        /// </summary>
        public string RtuNm { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        public string RtuPort { get; set; }

        /// <summary>
        /// 站号
        /// </summary>
        public string RtuId { get; set; }

        /// <summary>
        /// 站号数值
        /// </summary>
        public int RtuIdInt { get; set; }

        /// <summary>
        /// 遥测站编码
        /// </summary>
        public string RtuStcd { get; set; }

        /// <summary>
        /// 行政区划
        /// </summary>
        public string INFO_NO { get; set; }

        /// <summary>
        /// 雨量时间
        /// </summary>
        public string RainTime { get; set; }

        /// <summary>
        /// 雨量
        /// </summary>
        public string RainValue { get; set; }

        /// <summary>
        /// 水位时间
        /// </summary>
        public string WaterTime { get; set; }

        /// <summary>
        /// 水位
        /// </summary>
        public string WaterValue { get; set; }

        /// <summary>
        /// 电压时间
        /// </summary>
        public string VotageTime { get; set; }

        /// <summary>
        /// 电压
        /// </summary>
        public string VoitageValue { get; set; }

        /// <summary>
        /// 登录时间
        /// </summary>
        public string SignTime { get; set; }

        /// <summary>
        /// 登录ip
        /// </summary>
        public string SignIp { get; set; }

        /// <summary>
        /// 状态(Normal/Err)
        /// </summary>
        public string Background { get; set; }
    }
}
