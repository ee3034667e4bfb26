using SqlSugar;

namespace RenroLin.Entity.SqlSugar.Config
{
    /// <summary>
    /// 通讯中心配置
    /// </summary>
    public class YF_SYS_INFO
    {
        /// <summary>
        /// 配置id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public Guid ConfigID { get; set; }

        /// <summary>
        /// 系统修改密码
        /// </summary>
        public string SysPassword { get; set; }

        /// <summary>
        /// RTU在线离线周期
        /// </summary>
        public int RtuStateTime { get; set; }

        /// <summary>
        /// 水库流量水库水位周期
        /// </summary>
        public int SpeedTime { get; set; }

        /// <summary>
        /// 修改密码是否验证
        /// </summary>
        public bool IsVerification { get; set; }

        /// <summary>
        /// 是否规约
        /// </summary>
        public bool IsStatute { get; set; }

        /// <summary>
        /// 雨量异常检测时间
        /// </summary>
        public int RainAbnormalHour { get; set; }

        /// <summary>
        /// 水位异常检测时间
        /// </summary>
        public int WaterAbnormalHour { get; set; }

        /// <summary>
        /// 电压异常检测时间
        /// </summary>
        public int VoltageAbnormalHour { get; set; }
    }
}
