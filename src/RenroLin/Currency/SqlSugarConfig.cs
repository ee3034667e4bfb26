/*
 * Opens two SQLite databases, Config.db and Data.db, in the program directory as static
 * properties, and runs the matching script from the Sql folder on each open. A missing file or a
 * failing script throws during type initialization, which then surfaces as a
 * TypeInitializationException on any use of the class.
 */
using SqlSugar;

namespace RenroLin.Currency
{
    /// <summary>
    /// 数据库连接：程序目录下的配置库和数据库，打开时按 Sql 目录下的脚本建表
    /// </summary>
    public class SqlSugarConfig
    {
        /// <summary>
        /// 配置库
        /// </summary>
        public static SqlSugarScope SysConfigSqlSugar { get; } = Open("Config");

        /// <summary>
        /// 数据库
        /// </summary>
        public static SqlSugarScope DataSqlSugar { get; } = Open("Data");

        /// <summary>
        /// 打开数据库并执行建表脚本
        /// </summary>
        /// <param name="name">库名</param>
        /// <returns></returns>
        private static SqlSugarScope Open(string name)
        {
            var sqlSugar = new SqlSugarScope(new ConnectionConfig
            {
                ConnectionString = $"Data Source={Path.Combine(AppContext.BaseDirectory, name + ".db")}",
                DbType = DbType.Sqlite
            });
            // The script runs on every start, so it has to be safe to repeat against tables that
            // already exist.
            sqlSugar.Ado.ExecuteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Sql", name + ".sql")));
            return sqlSugar;
        }
    }
}
