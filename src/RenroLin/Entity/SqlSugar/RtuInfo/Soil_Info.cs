using SqlSugar;

namespace RenroLin.Entity.SqlSugar.RtuInfo
{
    /// <summary>
    /// 垫墒配置信息
    /// </summary>
    public class Soil_Info
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)]
        public string OnlyId { get; set; }
    }
}
