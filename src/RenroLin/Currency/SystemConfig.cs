/*
 * Loads the system configuration from the config database through SqlSugar once, keeps it in one
 * lazily created shared instance, and writes later changes back to the database. One YF_SYS_INFO
 * row supplies the scalar settings. The RTU, soil, sand-gauge, cross-section, downstream-report,
 * TCP port and SQL target tables are cached in memory, the keyed ones in concurrent dictionaries
 * keyed by OnlyId. Most mutators run the database command first and change the cached copy only
 * when the affected-row count shows success. UpRtuInfo, SaveSoilInfo and ImportRtuInfo change the
 * cache whatever the database returns. The first access to Instance runs every load query
 * synchronously.
 */
using SqlSugar;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using RenroLin.Entity.RtuState;
using RenroLin.Entity.SqlSugar.Config;
using RenroLin.Entity.SqlSugar.Gprs;
using RenroLin.Entity.SqlSugar.RtuInfo;

namespace RenroLin.Currency
{
    /// <summary>
    /// 系统配置管理类
    /// </summary>
    public class SystemConfig
    {
        /// <summary>
        /// 系统设置对象
        /// </summary>
        private static SystemConfig systemSet;

        /// <summary>
        /// 通讯中心配置
        /// </summary>
        private YF_SYS_INFO sysInfo;

        /// <summary>
        /// 修改密码是否验证
        /// </summary>
        private bool isVerification;

        /// <summary>
        /// 是否规约
        /// </summary>
        private bool isStatute;

        /// <summary>
        /// 配置id
        /// </summary>
        private Guid ConfigID;

        /// <summary>
        /// RTU在线离线周期
        /// </summary>
        private int rtuStateTime = 60;

        /// <summary>
        /// 水库流量水库水位周期
        /// </summary>
        private int speedTime = 60;

        /// <summary>
        /// 系统修改密码
        /// </summary>
        private string sysPassword = string.Empty;

        /// <summary>
        /// 异常检测时间
        /// </summary>
        private RtuAbnormal indexAbnormalHour = new RtuAbnormal();

        /// <summary>
        /// RTU在线离线字典
        /// </summary>
        private ConcurrentDictionary<string, Rtu_Info> rtuInfos = new ConcurrentDictionary<string, Rtu_Info>();

        /// <summary>
        /// 垫墒在线离线字典
        /// </summary>
        private ConcurrentDictionary<string, Soil_Info> soilInfos = new ConcurrentDictionary<string, Soil_Info>();

        /// <summary>
        /// 拦沙仪字典
        /// </summary>
        private ConcurrentDictionary<string, List<YF_LSY_INFO>> lsyInfos = new ConcurrentDictionary<string, List<YF_LSY_INFO>>();

        /// <summary>
        /// 拦沙仪段面字典
        /// </summary>
        private ConcurrentDictionary<string, List<YF_LSY_DM>> lsyDms = new ConcurrentDictionary<string, List<YF_LSY_DM>>();

        /// <summary>
        /// 上报流域下游字典
        /// </summary>
        private ConcurrentDictionary<string,List<ST_ZQRLSYN_B>> zqrlsyns = new ConcurrentDictionary<string, List<ST_ZQRLSYN_B>>();

        /// <summary>
        /// Tcp服务端启动的端口
        /// </summary>
        private List<GprsInfo> gprsInfos = new List<GprsInfo>();

        /// <summary>
        /// Sql数据库 远程ip，数据库名称
        /// </summary>
        private List<YF_SQL_INFO> sql_Infos = new List<YF_SQL_INFO>();

        /// <summary>
        /// 线程锁
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Every query in LoadSystemConfig runs here. Calling this constructor directly skips
        /// Instance and builds a second, separate cache that the shared instance never sees.
        /// </summary>
        public SystemConfig()
        {
            //加载服务器配置
            LoadSystemConfig();
        }

        /// <summary>
        /// The lock covers both the null check and the construction, so concurrent first callers
        /// create exactly one instance. Threads that arrive during that first access wait until the
        /// whole database load has finished. Every later access still takes the lock.
        /// </summary>
        public static SystemConfig Instance
        {
            get
            {
                lock (lockObj)
                {
                    if (systemSet == null)
                    {
                        systemSet = new SystemConfig();
                    }
                    return systemSet;
                }
            }
        }

        #region 数据库表配置信息

        /// <summary>
        /// 修改密码是否验证
        /// </summary>
        public bool IsVerification { get => isVerification; }

        /// <summary>
        /// 是否规约
        /// </summary>
        public bool IsStatute { get => isStatute; }

        /// <summary>
        /// RTU在线离线周期
        /// </summary>
        public int RtuStateTime { get => rtuStateTime; }

        /// <summary>
        /// 水库流量 水库水位周期
        /// </summary>
        public int SpeedTime { get => speedTime; }

        /// <summary>
        /// 系统修改密码
        /// </summary>
        public string SysPassword { get => sysPassword; }

        /// <summary>
        /// 异常检测时间 
        /// </summary>
        public RtuAbnormal IndexAbnormalHour { get => indexAbnormalHour; }

        /// <summary>
        /// RTU字典
        /// </summary>
        public ConcurrentDictionary<string, Rtu_Info> RtuInfos { get => rtuInfos; }

        /// <summary>
        /// 垫墒字典
        /// </summary>
        public ConcurrentDictionary<string, Soil_Info> SoilInfos { get => soilInfos; }
        /// <summary>
        /// 拦沙仪字典
        /// </summary>
        private ConcurrentDictionary<string, List<YF_LSY_INFO>> LsyInfos { get => lsyInfos; }

        /// <summary>
        /// 拦沙仪段面字典
        /// </summary>
        private ConcurrentDictionary<string, List<YF_LSY_DM>> LsyDms { get => lsyDms; }

        /// <summary>
        /// 上报流域下游表
        /// </summary>
        private ConcurrentDictionary<string, List<ST_ZQRLSYN_B>> Zqrlsyns { get => zqrlsyns; }
        /// <summary>
        /// Tcp服务端启动的端口
        /// </summary>
        public List<GprsInfo> GprsInfos { get => gprsInfos; }

        /// <summary>
        /// Sql数据库 远程ip，数据库名称
        /// </summary>
        public List<YF_SQL_INFO> Sql_Infos { get => sql_Infos; }

        /// <summary>
        /// 系统参数表信息
        /// </summary>
        public YF_SYS_INFO SysConfig { get => sysInfo; set => sysInfo = value; }
        #endregion

        /// <summary>
        /// 加载系统配置
        /// </summary>
        private void LoadSystemConfig()
        {
            // Every method in this class goes through this same SqlSugar scope to reach the config
            // database.
            SqlSugarScope sqlSugar = SqlSugarConfig.SysConfigSqlSugar;
            //获取系统配置信息
            SysConfig = sqlSugar.Queryable<YF_SYS_INFO>().First();
            // ConfigID is captured once here and used as the Where key by every Set method. Those
            // setters therefore only ever touch the row that was read first at load time.
            ConfigID = SysConfig.ConfigID;
            sysPassword = SysConfig.SysPassword;
            rtuStateTime = SysConfig.RtuStateTime;
            speedTime = SysConfig.SpeedTime;
            isVerification = SysConfig.IsVerification;
            isStatute = SysConfig.IsStatute;
            // The values are copied into the existing RtuAbnormal object, which is the same
            // instance IndexAbnormalHour returns. A caller that holds that object sees later
            // changes made by SetRainAbnormalHour, SetWaterAbnormalHour and
            // SetVoltageAbnormalHour.
            indexAbnormalHour.RainAbnormalHour = SysConfig.RainAbnormalHour;
            indexAbnormalHour.WaterAbnormalHour = SysConfig.WaterAbnormalHour;
            indexAbnormalHour.VoltageAbnormalHour = SysConfig.VoltageAbnormalHour;
            //数据库配置信息
            this.sql_Infos = sqlSugar.Queryable<YF_SQL_INFO>().ToList();
            //加载RTU配置信息
            List<Rtu_Info> rtu_Infos = sqlSugar.Queryable<Rtu_Info>().ToList();
            // STID is parsed as a decimal int. For example, "1234" gives 1234, while "0A1F" or an
            // empty string fails the parse and gives 256.
            rtu_Infos.ForEach(o =>
            {
                o.STIDINT = int.TryParse(o.STID, out int stid) ? stid : 256;
                // Rows with a null or empty OnlyId are loaded from the table but never cached, so
                // GetRtuInfo cannot find them.
                if (!string.IsNullOrEmpty(o.OnlyId))
                {
                    // TryAdd keeps the first row for a duplicated OnlyId and silently drops any
                    // later row with the same key.
                    RtuInfos.TryAdd(o.OnlyId, o);
                }
            });
            //加载TCPServer开启的端口。
            this.gprsInfos = sqlSugar.Queryable<GprsInfo>().ToList();
            //加载垫墒配置信息
            Dictionary<string, Soil_Info> SoilDictionary = sqlSugar.Queryable<Soil_Info>().ToList().ToDictionary(key => key.OnlyId, value => value);
            // Soil rows are not filtered the way RTU rows are. ToDictionary throws on a duplicate
            // OnlyId or a null OnlyId, and that exception aborts the whole load. The new
            // dictionary replaces the field's initial instance.
            this.soilInfos = new ConcurrentDictionary<string, Soil_Info>(SoilDictionary);
            //加载拦沙仪配置信息
            Dictionary<string, List<YF_LSY_INFO>> LsyDictionary = sqlSugar.Queryable<YF_LSY_INFO>().ToList().GroupBy(o => o.OnlyId).ToDictionary(key => key.Key, value => value.OrderBy(o => o.ID).ToList());
            this.lsyInfos = new ConcurrentDictionary<string, List<YF_LSY_INFO>>(LsyDictionary);
            //加载拦沙仪段面配置信息
            Dictionary<string, List<YF_LSY_DM>> LsyDmDictionary = sqlSugar.Queryable<YF_LSY_DM>().ToList().GroupBy(o => o.OnlyId).ToDictionary(key => key.Key, value => value.OrderBy(o => o.ID).ToList());
            this.lsyDms = new ConcurrentDictionary<string, List<YF_LSY_DM>>(LsyDmDictionary);
            //加载上报流域下游表
            Dictionary<string, List<ST_ZQRLSYN_B>> ZqrlsynDictionary = sqlSugar.Queryable<ST_ZQRLSYN_B>().ToList().GroupBy(o => o.OnlyId).ToDictionary(key => key.Key, value => value.OrderBy(o => o.PTNO).ToList());
            this.zqrlsyns = new ConcurrentDictionary<string, List<ST_ZQRLSYN_B>>(ZqrlsynDictionary);
        }

        /// <summary>
        /// 保存SQL 数据库表盖
        /// </summary>
        public async Task<bool> SaveSqlList(List<YF_SQL_INFO> SqlList)
        {
            // This is a replace-all: every YF_SQL_INFO row is deleted, then the given list is
            // inserted.
            SqlSugarScope sqlSugar = SqlSugarConfig.SysConfigSqlSugar;
            // The delete and the insert are separate commands. If the insert writes fewer rows,
            // the table keeps only what was inserted, while sql_Infos still holds the old list.
            await sqlSugar.Deleteable<YF_SQL_INFO>().ExecuteCommandAsync();
            int y = await sqlSugar.Insertable(SqlList).ExecuteCommandAsync();
            if (y == SqlList.Count)
            {
                // The cache stores the caller's list instance itself, so later changes the caller
                // makes to that list show through Sql_Infos.
                sql_Infos = SqlList;
            }
            return y == SqlList.Count;
        }

        #region 修改系统配置

        /// <summary>
        /// 修改密码验证开关
        /// </summary>
        /// <param name="Verification">开关</param>
        public async Task<bool> SetIsVerification(bool Verification)
        {
            // Only the IsVerification column of the row matching ConfigID is written. If no row
            // matches, x is 0, so the method returns false and the cached flag stays as it was.
            int x = await SqlSugarConfig.SysConfigSqlSugar.Updateable<YF_SYS_INFO>().SetColumns(it => it.IsVerification == Verification).Where(w => w.ConfigID == ConfigID).ExecuteCommandAsync();
            if (x > 0)
            {
                isVerification = Verification;
            }
            return x > 0;
        }

        /// <summary>
        /// 规约开关
        /// </summary>
        /// <param name="Statute"></param>
        public async Task<bool> SetIsStatute(bool Statute)
        {
            // Follows the same write-then-cache rule as SetIsVerification, applied to the
            // IsStatute column.
            int x = await SqlSugarConfig.SysConfigSqlSugar.Updateable<YF_SYS_INFO>().SetColumns(it => it.IsStatute == Statute).Where(w => w.ConfigID == ConfigID).ExecuteCommandAsync();
            if (x > 0)
            {
                isStatute = Statute;
            }
            return x > 0;
        }

        /// <summary>
        /// RTU在线离线周期
        /// </summary>
        /// <param name="RtuStateTime">时间</param>
        public async Task<bool> SetRtuStateTime(int RtuStateTime)
        {
            // The value is stored as given with no range check, and the cached period changes only
            // when a row was updated.
            int x = await SqlSugarConfig.SysConfigSqlSugar.Updateable<YF_SYS_INFO>().SetColumns(it => it.RtuStateTime == RtuStateTime).Where(w => w.ConfigID == ConfigID).ExecuteCommandAsync();
            if (x > 0)
            {
                rtuStateTime = RtuStateTime;
            }
            return x > 0;
        }
        /// <summary>
        /// 水库流量水库水位周期
        /// </summary>
        /// <param name="SpeedTime">时间</param>
        public async Task<bool> SetSpeedTime(int SpeedTime)
        {
            // Uses the same ConfigID-filtered single-column update as the other setters, this time
            // for SpeedTime.
            int x = await SqlSugarConfig.SysConfigSqlSugar.Updateable<YF_SYS_INFO>().SetColumns(it => it.SpeedTime == SpeedTime).Where(w => w.ConfigID == ConfigID).ExecuteCommandAsync();
            if (x > 0)
            {
                speedTime = SpeedTime;
            }
            return x > 0;
        }
        /// <summary>
        /// 修改系统密码
        /// </summary>
        /// <param name="SysPassword">修改密码</param>
        public async Task<bool> SetSysPasswordAsync(string SysPassword)
        {
            // The password string is written to the column and cached exactly as passed in, and
            // only on a successful update.
            int x = await SqlSugarConfig.SysConfigSqlSugar.Updateable<YF_SYS_INFO>().SetColumns(it => it.SysPassword == SysPassword).Where(w => w.ConfigID == ConfigID).ExecuteCommandAsync();
            if (x > 0)
            {
                sysPassword = SysPassword;
            }
            return x > 0;
        }

        /// <summary>
        /// 单独设置 异常检测 时间 雨量
        /// </summary>
        /// <param name="RainAbnormalHour">雨量</param>
        /// <returns></returns>
        public async Task<bool> SetRainAbnormalHour(int RainAbnormalHour)
        {
            // Updates the rain field inside the shared RtuAbnormal object rather than replacing
            // the object, so existing holders of IndexAbnormalHour see the new value.
            int x = await SqlSugarConfig.SysConfigSqlSugar.Updateable<YF_SYS_INFO>().SetColumns(it => it.RainAbnormalHour == RainAbnormalHour).Where(w => w.ConfigID == ConfigID).ExecuteCommandAsync();
            if (x > 0)
            {
                indexAbnormalHour.RainAbnormalHour = RainAbnormalHour;
            }
            return x > 0;
        }

        /// <summary>
        /// 单独设置 异常检测 时间 水位
        /// </summary>
        /// <param name="WaterAbnormalHour">水位</param>
        /// <returns></returns>
        public async Task<bool> SetWaterAbnormalHour(int WaterAbnormalHour)
        {
            // This is the water-level counterpart of SetRainAbnormalHour and follows the same
            // rules.
            int x = await SqlSugarConfig.SysConfigSqlSugar.Updateable<YF_SYS_INFO>().SetColumns(it => it.WaterAbnormalHour == WaterAbnormalHour).Where(w => w.ConfigID == ConfigID).ExecuteCommandAsync();
            if (x > 0)
            {
                indexAbnormalHour.WaterAbnormalHour = WaterAbnormalHour;
            }
            return x > 0;
        }

        /// <summary>
        /// 单独设置 异常检测 时间 电压
        /// </summary>
        /// <param name="VoltageAbnormalHour">电压</param>
        /// <returns></returns>
        public async Task<bool> SetVoltageAbnormalHour(int VoltageAbnormalHour)
        {
            // This is the voltage counterpart of SetRainAbnormalHour and follows the same rules.
            int x = await SqlSugarConfig.SysConfigSqlSugar.Updateable<YF_SYS_INFO>().SetColumns(it => it.VoltageAbnormalHour == VoltageAbnormalHour).Where(w => w.ConfigID == ConfigID).ExecuteCommandAsync();
            if (x > 0)
            {
                indexAbnormalHour.VoltageAbnormalHour = VoltageAbnormalHour;
            }
            return x > 0;
        }
        #endregion

        /// <summary>
        /// 获取RTU
        /// </summary>
        /// <param name="OnlyId">唯一标识</param>
        /// <returns></returns>
        public Rtu_Info GetRtuInfo(string OnlyId)
        {
            // Returns null when the key is not cached. A null OnlyId makes the
            // ConcurrentDictionary lookup throw ArgumentNullException.
            return RtuInfos.GetValueOrDefault(OnlyId);
        }

        /// <summary>
        /// 添加RTU
        /// </summary>
        /// <param name="rtu_Info"></param>
        /// <returns></returns>
        public async Task<bool> AddRtuInfo(Rtu_Info rtu_Info)
        {
            // STIDINT is set before the insert, so the stored row already carries the parsed
            // value, using the same 256 fallback as at load time.
            rtu_Info.STIDINT = int.TryParse(rtu_Info.STID, out int stid) ? stid : 256;
            int y = await SqlSugarConfig.SysConfigSqlSugar.Insertable(rtu_Info).ExecuteCommandAsync();
            if (y > 0)
            {
                // When OnlyId is null, the row has already been inserted, but it is not cached and
                // the method returns false.
                if (rtu_Info.OnlyId != null)
                    RtuInfos.AddOrUpdate(rtu_Info.OnlyId, rtu_Info, (key, value) => value = rtu_Info);
                else
                    return false;
            }
            return y > 0;
        }

        /// <summary>
        /// 修改RTU
        /// </summary>
        /// <param name="OldOnlyId">旧唯一标识</param>
        /// <param name="rtu_Info">新数据</param>
        /// <returns> </returns>
        public async Task<bool> UpRtuInfo(string OldOnlyId, Rtu_Info rtu_Info)
        {
            SqlSugarScope sqlSugar = SqlSugarConfig.SysConfigSqlSugar;
            int x = 0;
            // The two branches below are chosen by whether the new OnlyId is already cached. A
            // null new OnlyId makes ContainsKey throw.
            rtu_Info.STIDINT = int.TryParse(rtu_Info.STID, out int stid) ? stid : 256;
            // This branch runs when the key is unchanged, or when it equals another cached RTU's
            // key. The cache entry is replaced first, then the row is updated by the entity's
            // mapped primary key.
            if (RtuInfos.ContainsKey(rtu_Info.OnlyId))
            {
                RtuInfos.AddOrUpdate(rtu_Info.OnlyId, rtu_Info, (key, value) => value = rtu_Info);
                x += await sqlSugar.Updateable(rtu_Info).ExecuteCommandAsync();
            }
            else
            {
                // This branch runs when the key is new. The cache is re-keyed before either
                // database call, so if the delete or insert fails, the cache already holds the new
                // entry.
                RtuInfos.TryRemove(OldOnlyId, out _);
                RtuInfos.TryAdd(rtu_Info.OnlyId, rtu_Info);
                x += await sqlSugar.Deleteable<Rtu_Info>().Where(w => w.OnlyId == OldOnlyId).ExecuteCommandAsync();
                x += await sqlSugar.Insertable(rtu_Info).ExecuteCommandAsync();
            }
            // x is the sum of the affected counts. For example, a delete of 1 plus an insert of 0
            // still returns true.
            return x > 0;
        }

        /// <summary>
        /// 删除RTU
        /// </summary>
        /// <param name="OnlyId">唯一标识</param>
        /// <returns></returns>
        public async Task<bool> DelRtuInfo(string OnlyId)
        {
            // The database delete runs first, and the cache entry is removed only if at least one
            // row was deleted.
            int x = await SqlSugarConfig.SysConfigSqlSugar.Deleteable<Rtu_Info>().Where(w => w.OnlyId == OnlyId).ExecuteCommandAsync();
            if (x > 0)
            {
                RtuInfos.TryRemove(OnlyId, out _);
            }
            return x > 0;
        }

        /// <summary>
        /// 导入RTU
        /// </summary>
        /// <param name="RtuInfoData"></param>
        /// <returns></returns>
        public async Task<bool> ImportRtuInfo(DataTable RtuInfoData)
        {
            List<Rtu_Info> RtuInfoList = new List<Rtu_Info>();
            // Each column is read by name, and a missing column throws. A DBNull in any numeric
            // column makes the Convert call throw, which aborts the import before anything is
            // inserted.
            foreach (DataRow row in RtuInfoData.Rows)
            {
                // DWYL is rounded to 1 decimal place and BASEHEIGHT to 2. For example, 12.345
                // becomes 12.3 and 101.237 becomes 101.24.
                Rtu_Info rowRtu_Info = new Rtu_Info
                {
                    RTUNM = row["RTUNM"].ToString(),//RTU名称
                    PORT = Convert.ToInt32(row["PORT"]),//端口号
                    STID = row["STID"].ToString(),//标识ID 4位16进制
                    STCD = row["STCD"].ToString(),//遥测站编码
                    STCDV = row["STCDV"].ToString(),//遥测站名称
                    INFO_NO = row["INFO_NO"].ToString(),//行政区划
                    DWYL = Math.Round(Convert.ToDouble(row["DWYL"]), 1),//电压预警
                    BASEHEIGHT = Math.Round(Convert.ToDouble(row["BASEHEIGHT"]), 2),//基准面高程
                    RTUTYPE = row["RTUTYPE"].ToString(),//RTU类型
                    R_ADD = Convert.ToInt32(row["R_ADD"]),//RTU地址
                    W_ADD = Convert.ToInt32(row["W_ADD"]),//水尺地址
                    RTU_FACTORY = row["RTU_FACTORY"].ToString(),//RTU厂商
                    RTU_SN = row["RTU_SN"].ToString(),//RTU出厂编号
                    M_OnlyId_RTUNM = row["M_OnlyId_RTUNM"].ToString(),//虚拟设备名称
                    M_OnlyId = row["M_OnlyId"].ToString(),//虚拟设备地址
                    GRADE = Convert.ToInt32(row["GRADE"]),//站点类型(1雨量0水位2水位雨量组合站)
                    FIAG = Convert.ToInt32(row["FIAG"]),//数据库标识
                    AUTOTIME = Convert.ToInt32(row["AUTOTIME"]),//自动上传时间 只有一个字段
                    QTYPE = Convert.ToInt32(row["QTYPE"]),//设备类型
                    TOSQLTYPE = Convert.ToInt32(row["TOSQLTYPE"]),//存储类型
                };
                // The key is computed by SystemUtil.GetOnly from STID and PORT instead of being
                // read from the table, so imported rows are cached under that computed key.
                rowRtu_Info.OnlyId = SystemUtil.GetOnly(rowRtu_Info.STID, rowRtu_Info.PORT);
                rowRtu_Info.STIDINT = int.TryParse(rowRtu_Info.STID, out int stid) ? stid : 256;
                RtuInfoList.Add(rowRtu_Info);
            }
            // All rows go to the database in one batch insert, and the method returns true if any
            // row was inserted.
            int OK = await SqlSugarConfig.SysConfigSqlSugar.Insertable(RtuInfoList).ExecuteCommandAsync();
            // The cache is updated for every row whatever the insert returned. Rows that share a
            // computed key leave only the last one cached.
            RtuInfoList.ForEach(it =>
            {
                // This writes to the field directly, which is the same dictionary that RtuInfos
                // exposes.
                rtuInfos.AddOrUpdate(it.OnlyId, it, (key, value) => value = it);
            });
            return OK > 0;
        }

        /// <summary>
        /// 获取垫墒
        /// </summary>
        /// <param name="OnlyId">唯一标识</param>
        /// <returns></returns>
        public Soil_Info GetSoilInfo(string OnlyId)
        {
            // Returns null for an unknown key and throws for a null key.
            return SoilInfos.GetValueOrDefault(OnlyId);
        }

        /// <summary>
        /// 保存垫墒
        /// </summary>
        /// <param name="soil_Info">垫墒信息</param>
        /// <returns></returns>
        public async Task<bool> SaveSoilInfo(Soil_Info soil_Info)
        {
            // Whether to insert or update is decided by the cache, not by the database. A row that
            // exists in the table but is missing from the cache is therefore inserted again.
            SqlSugarScope sqlSugar = SqlSugarConfig.SysConfigSqlSugar;
            int x = 0;
            if (SoilInfos.ContainsKey(soil_Info.OnlyId))
            {
                x += await sqlSugar.Updateable(soil_Info).ExecuteCommandAsync();
            }
            else
            {
                x += await sqlSugar.Insertable(soil_Info).ExecuteCommandAsync();
            }
            // The cache takes the new object even when neither database call affected a row.
            SoilInfos.AddOrUpdate(soil_Info.OnlyId, soil_Info, (key, value) => value = soil_Info);
            return x > 0;
        }

        /// <summary>
        /// 拦沙仪信息
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <returns></returns>
        public List<YF_LSY_INFO> GetLsyInfo(string OnlyId)
        {
            // Returns the cached List instance itself, or null. Editing that list changes the
            // cache without touching the database.
            return LsyInfos.GetValueOrDefault(OnlyId);
        }

        /// <summary>
        /// 拦沙段面信息
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <returns></returns>
        public List<YF_LSY_DM> GetLsyDm(string OnlyId)
        {
            // Returns the shared cached list, so the same caution applies as for GetLsyInfo.
            return LsyDms.GetValueOrDefault(OnlyId);
        }

        /// <summary>
        /// 上报流域下游配置
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <returns></returns>
        public List<ST_ZQRLSYN_B> GetZqrlsyn(string OnlyId)
        {
            // Returns the cached list ordered by PTNO as it was loaded, or null if the key is
            // unknown.
            return Zqrlsyns.GetValueOrDefault(OnlyId);
        }

        /// <summary>
        /// Replaces every downstream-report row for one OnlyId by deleting them and then inserting
        /// the new list.
        /// </summary>
        public async Task<bool> UpZqrlsyn(string OnlyId, List<ST_ZQRLSYN_B> ZqrlsynList)
        {
            SqlSugarScope sqlSugar = SqlSugarConfig.SysConfigSqlSugar;
            await sqlSugar.Deleteable<ST_ZQRLSYN_B>().Where(w => w.OnlyId == OnlyId).ExecuteCommandAsync();
            int OK = await sqlSugar.Insertable(ZqrlsynList).ExecuteCommandAsync();
            // The cache is swapped to the caller's list only when every row was inserted. That
            // list keeps the caller's order and is not re-sorted by PTNO the way load sorts it.
            if (OK == ZqrlsynList.Count)
            {
                Zqrlsyns.AddOrUpdate(OnlyId, ZqrlsynList, (key, value) => value = ZqrlsynList);
            }
            return OK == ZqrlsynList.Count;
        }
        /// <summary>
        /// Uses the same delete-then-insert replacement as UpZqrlsyn, keyed by OnlyId. A partial
        /// insert leaves the table changed while the cache keeps the old list.
        /// </summary>
        public async Task<bool> UpLsyInfo(string OnlyId, List<YF_LSY_INFO> LsyInfoList)
        {
            SqlSugarScope sqlSugar = SqlSugarConfig.SysConfigSqlSugar;
            await sqlSugar.Deleteable<YF_LSY_INFO>().Where(w => w.OnlyId == OnlyId).ExecuteCommandAsync();
            int OK = await sqlSugar.Insertable(LsyInfoList).ExecuteCommandAsync();
            if (OK == LsyInfoList.Count)
            {
                lsyInfos.AddOrUpdate(OnlyId, LsyInfoList, (key, value) => value = LsyInfoList);
            }
            return OK == LsyInfoList.Count;
        }

        /// <summary>
        /// Uses the same replacement rule again for cross-sections. The stored list keeps the
        /// caller's order rather than being sorted by ID as at load.
        /// </summary>
        public async Task<bool> UpLsyDm(string OnlyId, List<YF_LSY_DM> LsyDmList)
        {
            SqlSugarScope sqlSugar = SqlSugarConfig.SysConfigSqlSugar;
            await sqlSugar.Deleteable<YF_LSY_DM>().Where(w => w.OnlyId == OnlyId).ExecuteCommandAsync();
            int OK = await sqlSugar.Insertable(LsyDmList).ExecuteCommandAsync();
            if (OK == LsyDmList.Count)
            {
                LsyDms.AddOrUpdate(OnlyId, LsyDmList, (key, value) => value = LsyDmList);
            }
            return OK == LsyDmList.Count;
        }

        /// <summary>
        /// 添加端口
        /// </summary>
        /// <param name="gprsInfo"></param>
        /// <returns></returns>
        public async Task<bool> AddPortInfo(GprsInfo gprsInfo)
        {
            // The port is appended to the cached list only after a successful insert. Callers that
            // hold the GprsInfos list see the addition.
            int OK = await SqlSugarConfig.SysConfigSqlSugar.Insertable(gprsInfo).ExecuteCommandAsync();
            if (OK > 0)
            {
                GprsInfos.Add(gprsInfo);
            }
            return OK > 0;
        }

        /// <summary>
        /// 删除Tcp服务端口
        /// </summary>
        /// <param name="PortId"></param>
        /// <returns></returns>
        public async Task<bool> DeletePortInfo(Guid PortId)
        {
            SqlSugarScope sqlSugar = SqlSugarConfig.SysConfigSqlSugar;
            // First throws InvalidOperationException if no cached port has this id.
            GprsInfo gprs = GprsInfos.Where(w => w.TcpServerId == PortId).First();
            // Child ports point to their parent by its port number in IsExisParentPort. Deleting
            // port 9000, for example, also deletes every entry whose IsExisParentPort is 9000. The
            // local gprsInfos shadows the field here.
            List<GprsInfo> gprsInfos = this.gprsInfos.Where(w => w.IsExisParentPort == gprs.TcpServerPort).ToList();
            gprsInfos.Add(gprs);
            int OK= await sqlSugar.Deleteable(gprsInfos).ExecuteCommandAsync();
            if (OK > 0)
            {
                // The reload replaces the list instance, so a caller that kept an earlier
                // GprsInfos reference still holds the old list.
                this.gprsInfos =sqlSugar.Queryable<GprsInfo>().ToList();
            }
            return OK > 0;
        }

        /// <summary>
        /// 修改Tcp服务端口
        /// </summary>
        /// <param name="gprsInfo"></param>
        /// <returns></returns>
        public async Task<bool> UpdatePortInfo(GprsInfo gprsInfo)
        {
            SqlSugarScope sqlSugar = SqlSugarConfig.SysConfigSqlSugar;
            // Writes the new port number and enable flag to the row with this TcpServerId. Later
            // steps run only if this first update succeeded.
            int x = await sqlSugar.Updateable<GprsInfo>()
                .SetColumns(it => it.TcpServerPort == gprsInfo.TcpServerPort)
                .SetColumns(it => it.IsEnable == gprsInfo.IsEnable).Where(w => w.TcpServerId == gprsInfo.TcpServerId).ExecuteCommandAsync();
            if (x > 0)
            {
                // This reads the cached row, which still holds the values from before the update,
                // so gprs.TcpServerPort is the old port number.
                GprsInfo gprs = GprsInfos.Where(w => w.TcpServerId==gprsInfo.TcpServerId).First();
                // An IsExisParentPort of 0 marks a top-level port. Its children are re-pointed
                // from the old port number to the new one. For example, if 9000 becomes 9100,
                // children with 9000 get 9100. SetColumnsIF also disables the children only when
                // the parent is being disabled.
                if (gprs.IsExisParentPort == 0)
                {
                    x += await sqlSugar.Updateable<GprsInfo>()
                    .SetColumns(it => it.IsExisParentPort == gprsInfo.TcpServerPort)
                    .SetColumnsIF(!gprsInfo.IsEnable, it => it.IsEnable == gprsInfo.IsEnable)
                    .Where(w => w.IsExisParentPort == gprs.TcpServerPort).ExecuteCommandAsync();
                }
                else
                {
                    // For a child port, this finds its parent by port number. If the parent is
                    // disabled and the child is being enabled, the parent is enabled too. First
                    // throws if no cached parent exists.
                    gprs=GprsInfos.Where(w => w.TcpServerPort == gprs.IsExisParentPort).First();
                    if (!gprs.IsEnable&&gprsInfo.IsEnable)
                    {
                        x += await sqlSugar.Updateable<GprsInfo>()
                        .SetColumns(it =>  it.IsEnable == gprsInfo.IsEnable)
                        .Where(w => w.TcpServerId == gprs.TcpServerId).ExecuteCommandAsync();
                    }
                }
                // The list is reloaded from the database because the cached entries were never
                // edited in place. The method returns true if the first update succeeded, whatever
                // the later updates return.
                gprsInfos = sqlSugar.Queryable<GprsInfo>().ToList();
            }
            return x > 0;
        }
    }
}
