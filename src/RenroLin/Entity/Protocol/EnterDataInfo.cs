using RenroLin.Entity.SqlSugar.RtuInfo;

namespace RenroLin.Entity.Protocol
{
    /// <summary>
    /// 待入库的一项解析数据
    /// </summary>
    public class EnterDataInfo
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public EnterDataType DataType { get; set; }

        /// <summary>
        /// 测站配置
        /// </summary>
        public Rtu_Info RtuInfo { get; set; }

        /// <summary>
        /// 换算后数值
        /// </summary>
        public double Data { get; set; }

        /// <summary>
        /// 原始数值
        /// </summary>
        public double RealData { get; set; }

        /// <summary>
        /// 数据时间
        /// </summary>
        public DateTime DataTime { get; set; }

        /// <summary>
        /// 到达时间
        /// </summary>
        public DateTime DataArrivalTime { get; set; }

        /// <summary>
        /// 类型名称
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 通讯方式
        /// </summary>
        public string TxfsStr { get; set; }

        /// <summary>
        /// 天气或电报内容
        /// </summary>
        public string SetFeaStr { get; set; }

        /// <summary>
        /// 天气编码
        /// </summary>
        public int SetFeaInt { get; set; }

        /// <summary>
        /// 流速仪编号
        /// </summary>
        public string LSYNO { get; set; }

        /// <summary>
        /// 土壤类型
        /// </summary>
        public string TZ { get; set; }

        /// <summary>
        /// 土壤深度
        /// </summary>
        public string DTBZ { get; set; }
    }
}
