namespace RenroLin.Entity.RtuState
{
    /// <summary>
    /// 测速界面行
    /// </summary>
    public class SpeedRtuData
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
        /// 流速1
        /// </summary>
        public string Speed1 { get; set; }

        /// <summary>
        /// 流速2
        /// </summary>
        public string Speed2 { get; set; }

        /// <summary>
        /// 流速3
        /// </summary>
        public string Speed3 { get; set; }

        /// <summary>
        /// 流速4
        /// </summary>
        public string Speed4 { get; set; }

        /// <summary>
        /// 流速5
        /// </summary>
        public string Speed5 { get; set; }

        /// <summary>
        /// 测速时间
        /// </summary>
        public string SpeedTime { get; set; }

        /// <summary>
        /// 当前水位
        /// </summary>
        public string CurrentWater { get; set; }

        /// <summary>
        /// 测速类型
        /// </summary>
        public string SpeedType { get; set; }

        /// <summary>
        /// 最终流量
        /// </summary>
        public string FinalFlow { get; set; }

        /// <summary>
        /// 登录时间
        /// </summary>
        public string SignTime { get; set; }

        /// <summary>
        /// 登录ip
        /// </summary>
        public string SignIp { get; set; }
    }
}
