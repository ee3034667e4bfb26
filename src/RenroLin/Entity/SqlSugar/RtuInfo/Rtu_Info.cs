using SqlSugar;

namespace RenroLin.Entity.SqlSugar.RtuInfo
{
    /// <summary>
    /// RTU配置信息
    /// </summary>
    public class Rtu_Info
    {
        /// <summary>
        /// 唯一标识(站码+端口)
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public string OnlyId { get; set; }

        /// <summary>
        /// RTU名称
        /// </summary>
        public string RTUNM { get; set; }

        /// <summary>
        /// 端口号
        /// </summary>
        public int PORT { get; set; }

        /// <summary>
        /// 标识ID 4位16进制
        /// </summary>
        public string STID { get; set; }

        /// <summary>
        /// 标识ID数值(不入库)
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public int STIDINT { get; set; }

        /// <summary>
        /// 遥测站编码
        /// </summary>
        public string STCD { get; set; }

        /// <summary>
        /// 遥测站名称
        /// </summary>
        public string STCDV { get; set; }

        /// <summary>
        /// 行政区划
        /// </summary>
        public string INFO_NO { get; set; }

        /// <summary>
        /// 电压预警
        /// </summary>
        public double DWYL { get; set; }

        /// <summary>
        /// 基准面高程
        /// </summary>
        public double BASEHEIGHT { get; set; }

        /// <summary>
        /// RTU类型
        /// </summary>
        public string RTUTYPE { get; set; }

        /// <summary>
        /// RTU地址
        /// </summary>
        public int R_ADD { get; set; }

        /// <summary>
        /// 水尺地址
        /// </summary>
        public int W_ADD { get; set; }

        /// <summary>
        /// RTU厂商
        /// </summary>
        public string RTU_FACTORY { get; set; }

        /// <summary>
        /// RTU出厂编号
        /// </summary>
        public string RTU_SN { get; set; }

        /// <summary>
        /// 虚拟设备名称
        /// </summary>
        public string M_OnlyId_RTUNM { get; set; }

        /// <summary>
        /// 虚拟设备地址
        /// </summary>
        public string M_OnlyId { get; set; }

        /// <summary>
        /// 站点类型(1雨量0水位2水位雨量组合站)
        /// </summary>
        public int GRADE { get; set; }

        /// <summary>
        /// 数据库标识
        /// </summary>
        public int FIAG { get; set; }

        /// <summary>
        /// 自动上传时间
        /// </summary>
        public int AUTOTIME { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public int QTYPE { get; set; }

        /// <summary>
        /// 存储类型
        /// </summary>
        public int TOSQLTYPE { get; set; }
    }
}
