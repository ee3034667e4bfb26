using SqlSugar;

namespace RenroLin.Entity.SqlSugar.Gprs
{
    /// <summary>
    /// Tcp服务端启动的端口
    /// </summary>
    public class GprsInfo
    {
        /// <summary>
        /// 端口id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public Guid TcpServerId { get; set; }

        /// <summary>
        /// 端口
        /// </summary>
        public int TcpServerPort { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 父端口(0为无)
        /// </summary>
        public int IsExisParentPort { get; set; }
    }
}
