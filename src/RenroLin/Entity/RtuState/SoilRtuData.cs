namespace RenroLin.Entity.RtuState
{
    /// <summary>
    /// 土壤界面行
    /// </summary>
    public class SoilRtuData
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
        /// 土壤时间
        /// </summary>
        public string SoilTime { get; set; }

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
        public string SoilVoitage { get; set; }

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
