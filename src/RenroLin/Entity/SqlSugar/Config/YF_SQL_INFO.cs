namespace RenroLin.Entity.SqlSugar.Config
{
    /// <summary>
    /// Sql数据库 远程ip，数据库名称
    /// </summary>
    public class YF_SQL_INFO
    {
        /// <summary>
        /// 远程ip
        /// </summary>
        public string SqlIp { get; set; }

        /// <summary>
        /// 数据库名称
        /// </summary>
        public string SqlName { get; set; }
    }
}
