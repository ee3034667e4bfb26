/*
 * Keeps the latest station state in memory, split into three record kinds: rain/water/voltage,
 * soil, and flow speed, each keyed by OnlyId and loaded from the database at construction. The
 * add, update and delete methods keep the dictionaries and their tables in step. The Set methods,
 * called as data arrives, change only the in-memory records, except sign-in info, which is also
 * written at once. The Save methods write whole dictionaries back in bulk. RtuStateStart runs an
 * endless background loop that joins each record with station info from SystemConfig, builds
 * sorted display rows and publishes them as three events.
 */
using Prism.Events;
using RenroLin.Currency;
using RenroLin.Entity.RtuState;
using RenroLin.Entity.SqlSugar.RtuInfo;
using RenroLin.Entity.SqlSugar.RtuState;
using RenroLin.Event.IndexMessage.RtuState;

namespace RenroLin.Protocol.RtuState
{
    public class IndexRtuState
    {
        /// <summary>
        /// Rain/water/voltage records. All three dictionaries are static, so every instance shares
        /// them, and each constructor call replaces them with fresh copies from the database.
        /// </summary>
        private static Dictionary<string, YF_STATE_AW> State_AW_Dic = new Dictionary<string, YF_STATE_AW>();

        /// <summary>
        /// Soil records, one per station whose INFO_NO contains 'S'.
        /// </summary>
        private static Dictionary<string, YF_STATE_SOIL> State_Soil_Dic = new Dictionary<string, YF_STATE_SOIL>();

        /// <summary>
        /// Flow-speed records, one per station whose QTYPE is one of the two speed types.
        /// </summary>
        private static Dictionary<string, YF_STATE_SPEED> State_Speed_Dic = new Dictionary<string, YF_STATE_SPEED>();

        readonly IEventAggregator eventAggregator;
        readonly Logger logger;

        public IndexRtuState(IEventAggregator eventAggregator, Logger logger)
        {
            this.eventAggregator = eventAggregator;
            this.logger = logger;

            //加载数据
            Init();
        }
        /// <summary>
        /// 初始化界面数据
        /// </summary>
        void Init()
        {
            var _db = SqlSugarConfig.SysConfigSqlSugar;

            // ToDictionary throws if two stored rows share an OnlyId, so the tables must hold one
            // row per station.
            State_AW_Dic = _db.Queryable<YF_STATE_AW>().ToList().ToDictionary(key => key.OnlyId, value => value);
            State_Soil_Dic = _db.Queryable<YF_STATE_SOIL>().ToList().ToDictionary(key => key.OnlyId, value => value);
            State_Speed_Dic = _db.Queryable<YF_STATE_SPEED>().ToList().ToDictionary(key => key.OnlyId, value => value);
        }
        /// <summary>
        /// 新增加的测站状态初始化
        /// </summary>
        public void IndexStateAdd(System.Data.DataTable RtuInfoData)
        {
            foreach (System.Data.DataRow row in RtuInfoData.Rows)
            {
                // OnlyId is built from STID and PORT. Rows whose station is not yet known to
                // SystemConfig are skipped and get no state records.
                var port = Convert.ToInt32(row["PORT"]);
                var OnlyId = SystemUtil.GetOnly(row["STID"].ToString(), port);

                var rtuInfo = SystemConfig.Instance.GetRtuInfo(OnlyId);
                if (rtuInfo != null)
                {
                    IndexStateAddRtu(rtuInfo);
                }
            }
        }
        /// <summary>
        /// 修改测站的状态初始化
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="rtu_Info"></param>
        public void IndexStateUp(string OnlyId, Rtu_Info rtu_Info)
        {
            // When the OnlyId changes, each existing record is swapped for a blank one under the
            // new id. Values and times gathered so far are not carried over, and the old row is
            // deleted before the new one is inserted. A record kind the station did not already
            // have is not created here.
            if (OnlyId != rtu_Info.OnlyId)
            {
                var _db = SqlSugarConfig.SysConfigSqlSugar;
                //修改唯一码以后的操作
                if (State_AW_Dic.ContainsKey(OnlyId))
                {
                    State_AW_Dic.Remove(OnlyId);
                    State_AW_Dic.Add(rtu_Info.OnlyId, new YF_STATE_AW { OnlyId = rtu_Info.OnlyId });
                    _db.Deleteable<YF_STATE_AW>().Where(w => w.OnlyId == OnlyId).ExecuteCommand();
                    _db.Insertable(State_AW_Dic[rtu_Info.OnlyId]).ExecuteCommand();
                }
                //修改唯一码以后的操作
                if (State_Soil_Dic.ContainsKey(OnlyId))
                {
                    State_Soil_Dic.Remove(OnlyId);
                    State_Soil_Dic.Add(rtu_Info.OnlyId, new YF_STATE_SOIL { OnlyId = rtu_Info.OnlyId });
                    _db.Deleteable<YF_STATE_SOIL>().Where(w => w.OnlyId == OnlyId).ExecuteCommand();
                    _db.Insertable(State_Soil_Dic[rtu_Info.OnlyId]).ExecuteCommand();
                }
                //修改唯一码以后的操作
                if (State_Speed_Dic.ContainsKey(OnlyId))
                {
                    State_Speed_Dic.Remove(OnlyId);
                    State_Speed_Dic.Add(rtu_Info.OnlyId, new YF_STATE_SPEED { OnlyId = rtu_Info.OnlyId, SpeedType = rtu_Info.QTYPE });
                    _db.Deleteable<YF_STATE_SPEED>().Where(w => w.OnlyId == OnlyId).ExecuteCommand();
                    _db.Insertable(State_Speed_Dic[rtu_Info.OnlyId]).ExecuteCommand();
                }
            }
            else
            {
                // With an unchanged id, only the speed type is updated, in memory only; it reaches
                // the database on the next SaveSpeedData.
                if (State_Speed_Dic.ContainsKey(OnlyId))
                {
                    State_Speed_Dic[OnlyId].SpeedType = rtu_Info.QTYPE;
                }
            }
        }
        /// <summary>
        /// 保存所有测站状态
        /// </summary>
        public void SaveAllState()
        {
            // The three save methods are async void, so this call returns before the writes
            // finish, and their errors are only logged.
            SaveRainWaterVData();
            SaveSpeedData();
            SaveSoilData();
        }
        #region 对于字典和数据库的操作
        /// <summary>
        /// 新增了测站需要添加状态
        /// </summary>
        /// <param name="rtu_Info"></param>
        public void IndexStateAddRtu(Rtu_Info rtu_Info)
        {
            var _db = SqlSugarConfig.SysConfigSqlSugar;
            // The uppercased INFO_NO letters pick the record kinds. Any of P, Z, R or D gives a
            // rain/water record and S gives a soil record, so one station can have several kinds.
            // For example, "PZS" gets both a rain/water record and a soil record.
            var info_no = rtu_Info.INFO_NO.ToUpper();
            // 判断是否包含降雨和水位的测试数据
            if (info_no.Contains('P') || info_no.Contains('Z') || info_no.Contains('R') || info_no.Contains('D'))
            {
                // Existing keys are skipped, so repeated calls neither duplicate records nor reset
                // gathered values.
                if (!State_AW_Dic.ContainsKey(rtu_Info.OnlyId))
                {
                    var yF_STATE_AW = new YF_STATE_AW { OnlyId = rtu_Info.OnlyId };
                    State_AW_Dic.Add(rtu_Info.OnlyId, yF_STATE_AW);
                    _db.Insertable(yF_STATE_AW).ExecuteCommand();
                }
            }
            if (info_no.Contains('S'))
            {
                if (!State_Soil_Dic.ContainsKey(rtu_Info.OnlyId))
                {
                    var yF_STATE_SOIL = new YF_STATE_SOIL { OnlyId = rtu_Info.OnlyId };
                    State_Soil_Dic.Add(rtu_Info.OnlyId, yF_STATE_SOIL);
                    _db.Insertable(yF_STATE_SOIL).ExecuteCommand();
                }
            }
            // A speed record depends on QTYPE, not on INFO_NO letters.
            if (rtu_Info.QTYPE == (int)SpeedType.库容关系 || rtu_Info.QTYPE == (int)SpeedType.流速仪)
            {
                if (!State_Speed_Dic.ContainsKey(rtu_Info.OnlyId))
                {
                    var yF_STATE_SPEED = new YF_STATE_SPEED { OnlyId = rtu_Info.OnlyId, SpeedType = rtu_Info.QTYPE };
                    State_Speed_Dic.Add(rtu_Info.OnlyId, yF_STATE_SPEED);
                    _db.Insertable(yF_STATE_SPEED).ExecuteCommand();
                }
            }
        }
        /// <summary>
        /// 删除了测站也需要删除状态
        /// </summary>
        /// <param name="OnlyId"></param>
        public void IndexStateDelRtu(string OnlyId)
        {
            // The id is removed from each dictionary that holds it, and the matching rows are
            // deleted. An id that is not present does nothing.
            var _db = SqlSugarConfig.SysConfigSqlSugar;

            if (State_AW_Dic.ContainsKey(OnlyId))
            {
                State_AW_Dic.Remove(OnlyId);
                _db.Deleteable<YF_STATE_AW>().Where(w => w.OnlyId == OnlyId).ExecuteCommand();
            }
            if (State_Soil_Dic.ContainsKey(OnlyId))
            {
                State_Soil_Dic.Remove(OnlyId);
                _db.Deleteable<YF_STATE_SOIL>().Where(w => w.OnlyId == OnlyId).ExecuteCommand();
            }
            if (State_Speed_Dic.ContainsKey(OnlyId))
            {
                State_Speed_Dic.Remove(OnlyId);
                _db.Deleteable<YF_STATE_SPEED>().Where(w => w.OnlyId == OnlyId).ExecuteCommand();
            }
        }
        #endregion

        #region 状态发送相关操作
        /// <summary>
        /// 测站状态发送线程
        /// </summary>
        public Task RtuStateStart()
        {
            // The loop never exits, so the returned Task never completes. An exception in one pass
            // is logged, and the loop carries on after the sleep.
            return Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        logger.LogInfo(LogLevel.Verbose, "测站状态刷新");
                        //雨量水位界面
                        var RainWaterRtus = new List<RainWaterRtuData>();
                        // The thresholds and the interval are read on every pass, so changes to
                        // the configuration take effect without a restart.
                        var IndexAbnormalHour = SystemConfig.Instance.IndexAbnormalHour;
                        // The values are copied to a list before iterating, so the loop does not
                        // walk the live dictionary.
                        State_AW_Dic.Values.ToList().ForEach(o =>
                        {
                            var rtu_Info = SystemConfig.Instance.GetRtuInfo(o.OnlyId);
                            if (rtu_Info != null)
                            {
                                // Status starts as "Err" and becomes "Normal" if any check passes.
                                // For example, with RainAbnormalHour 2, a last rain at 10:00 and
                                // the time now 11:30, 12:00 >= 11:30 gives Normal. The voltage
                                // check applies to every station, whatever its INFO_NO.
                                var statu = "Err";
                                var info_no = rtu_Info.INFO_NO.ToUpper();
                                if (info_no.Contains('P'))
                                {
                                    if (o.RainTime.AddHours(IndexAbnormalHour.RainAbnormalHour) >= DateTime.Now)
                                    {
                                        statu = "Normal";
                                    }
                                }
                                if (info_no.Contains('Z') || info_no.Contains('R') || info_no.Contains('D'))
                                {
                                    if (o.WaterTime.AddHours(IndexAbnormalHour.WaterAbnormalHour) >= DateTime.Now)
                                    {
                                        statu = "Normal";
                                    }
                                }
                                if (o.VoitageTime.AddHours(IndexAbnormalHour.VoltageAbnormalHour) >= DateTime.Now)
                                {
                                    statu = "Normal";
                                }
                                // RtuIdInt falls back to 256 when STID is not an integer, so
                                // non-numeric ids sort after numeric ids below 256. Times earlier
                                // than SystemUtil.MinTime are shown as empty strings.
                                RainWaterRtus.Add(new RainWaterRtuData
                                {
                                    OnlyId = o.OnlyId,
                                    RtuNm = rtu_Info.RTUNM + "(" + rtu_Info.STID + ")",
                                    RtuPort = $"{rtu_Info.PORT}",
                                    RtuId = rtu_Info.STID,
                                    RtuIdInt = int.TryParse(rtu_Info.STID, out int temp) ? temp : 256,
                                    RtuStcd = rtu_Info.STCD,
                                    INFO_NO = rtu_Info.INFO_NO,
                                    RainTime = o.RainTime < SystemUtil.MinTime ? "" : o.RainTime.ToString(SystemUtil.DateTimeFormat),
                                    RainValue = $"{o.RainValue}",
                                    WaterTime = o.WaterTime < SystemUtil.MinTime ? "" : o.WaterTime.ToString(SystemUtil.DateTimeFormat),
                                    WaterValue = $"{o.WaterValue}",
                                    VotageTime = o.VoitageTime < SystemUtil.MinTime ? "" : o.VoitageTime.ToString(SystemUtil.DateTimeFormat),
                                    VoitageValue = $"{o.VoitageValue}",
                                    SignTime = o.SignTime < SystemUtil.MinTime ? "" : o.SignTime.ToString(SystemUtil.DateTimeFormat),
                                    SignIp = o.SignIp,
                                    Background = statu
                                });
                            }
                        });
                        // Rows are sorted by port as a number, then by the numeric station id.
                        // Convert.ToInt32 throws on a non-numeric port, which ends this pass in
                        // the catch block.
                        RainWaterRtus = RainWaterRtus.OrderBy(o => Convert.ToInt32(o.RtuPort)).ThenBy(t => t.RtuIdInt).ToList();
                        //土壤界面
                        var SoilRtus = new List<SoilRtuData>();
                        // Soil rows use the same join, naming and sort, but have no status colour.
                        State_Soil_Dic.Values.ToList().ForEach(o =>
                        {
                            var rtu_Info = SystemConfig.Instance.GetRtuInfo(o.OnlyId);
                            if (rtu_Info != null)
                            {
                                // SoilValue10/20/40 are the preformatted strings built by
                                // SetSoilData.
                                SoilRtus.Add(new SoilRtuData
                                {
                                    OnlyId = o.OnlyId,
                                    RtuNm = rtu_Info.RTUNM + "(" + rtu_Info.STID + ")",
                                    RtuPort = $"{rtu_Info.PORT}",
                                    RtuId = rtu_Info.STID,
                                    RtuIdInt = int.TryParse(rtu_Info.STID, out int temp) ? temp : 256,
                                    RtuStcd = rtu_Info.STCD,
                                    SoilTime = o.SoilTime < SystemUtil.MinTime ? "" : o.SoilTime.ToString(SystemUtil.DateTimeFormat),
                                    SoilValue10 = o.SoilValue10,
                                    SoilValue20 = o.SoilValue20,
                                    SoilValue40 = o.SoilValue40,
                                    SoilVoitage = $"{o.SoilVoitage}",
                                    SignTime = o.SignTime < SystemUtil.MinTime ? "" : o.SignTime.ToString(SystemUtil.DateTimeFormat),
                                    SignIp = o.SignIp,
                                });
                            }
                        });
                        SoilRtus = SoilRtus.OrderBy(o => Convert.ToInt32(o.RtuPort)).ThenBy(t => t.RtuIdInt).ToList();
                        //测速界面数据
                        var SpeedRtus = new List<SpeedRtuData>();
                        // Speed rows show "库容关系" only for that exact type; any other stored type
                        // is shown as "流速仪".
                        State_Speed_Dic.Values.ToList().ForEach(o =>
                        {
                            var rtu_Info = SystemConfig.Instance.GetRtuInfo(o.OnlyId);
                            if (rtu_Info != null)
                            {
                                SpeedRtus.Add(new SpeedRtuData
                                {
                                    OnlyId = o.OnlyId,
                                    RtuNm = rtu_Info.RTUNM + "(" + rtu_Info.STID + ")",
                                    RtuPort = $"{rtu_Info.PORT}",
                                    RtuId = rtu_Info.STID,
                                    RtuIdInt = int.TryParse(rtu_Info.STID, out int temp) ? temp : 256,
                                    RtuStcd = rtu_Info.STCD,
                                    Speed1 = $"{o.Speed1}",
                                    Speed2 = $"{o.Speed2}",
                                    Speed3 = $"{o.Speed3}",
                                    Speed4 = $"{o.Speed4}",
                                    Speed5 = $"{o.Speed5}",
                                    SpeedTime = o.SpeedTime < SystemUtil.MinTime ? "" : o.SpeedTime.ToString(SystemUtil.DateTimeFormat),
                                    CurrentWater = $"{o.CurrentWater}",
                                    SpeedType = o.SpeedType == (int)SpeedType.库容关系 ? "库容关系" : "流速仪",
                                    FinalFlow = $"{o.FinalFlow}",
                                    SignTime = o.SignTime < SystemUtil.MinTime ? "" : o.SignTime.ToString(SystemUtil.DateTimeFormat),
                                    SignIp = o.SignIp
                                });
                            }
                        });
                        SpeedRtus = SpeedRtus.OrderBy(o => Convert.ToInt32(o.RtuPort)).ThenBy(t => t.RtuIdInt).ToList();
                        //发送主页面数据
                        eventAggregator.GetEvent<RainWaterEvent>().Publish(RainWaterRtus);
                        eventAggregator.GetEvent<SoilEvent>().Publish(SoilRtus);
                        eventAggregator.GetEvent<SpeedEvent>().Publish(SpeedRtus);
                    }
                    catch (Exception ex)
                    {
                        logger.Exception(ex);
                    }
                    //按配置的间隔刷新
                    Thread.Sleep(SystemConfig.Instance.RtuStateTime * 1000);
                }
            });
        }
        #endregion

        #region 数据状态数据更改
        /// <summary>
        /// 对数据接收环节的直接调用
        /// 设置登录状态
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="ClientIp"></param>
        /// <param name="LinkTime"></param>
        public void SetSignInfo(string OnlyId, string ClientIp, DateTime LinkTime)
        {
            // Unlike the other Set methods, this one writes to the database at once: SignIp and
            // SignTime for every record kind that holds the id. Failures are logged, not thrown,
            // so the caller's receive path keeps running.
            try
            {
                var _db = SqlSugarConfig.SysConfigSqlSugar;

                if (State_AW_Dic.ContainsKey(OnlyId))
                {
                    var row = State_AW_Dic[OnlyId];
                    row.SignIp = ClientIp;
                    row.SignTime = LinkTime;
                    _db.Updateable<YF_STATE_AW>()
                        .SetColumns(it => it.SignIp == ClientIp)
                        .SetColumns(it => it.SignTime == LinkTime).Where(w => w.OnlyId == OnlyId).ExecuteCommand();
                }
                if (State_Soil_Dic.ContainsKey(OnlyId))
                {
                    var row = State_Soil_Dic[OnlyId];
                    row.SignIp = ClientIp;
                    row.SignTime = LinkTime;
                    _db.Updateable<YF_STATE_SOIL>()
                        .SetColumns(it => it.SignIp == ClientIp)
                        .SetColumns(it => it.SignTime == LinkTime).Where(w => w.OnlyId == OnlyId).ExecuteCommand();
                }
                if (State_Speed_Dic.ContainsKey(OnlyId))
                {
                    var row = State_Speed_Dic[OnlyId];
                    row.SignIp = ClientIp;
                    row.SignTime = LinkTime;
                    _db.Updateable<YF_STATE_SPEED>()
                        .SetColumns(it => it.SignIp == ClientIp)
                        .SetColumns(it => it.SignTime == LinkTime).Where(w => w.OnlyId == OnlyId).ExecuteCommand();
                }
            }
            catch (Exception ex)
            {
                logger.Exception(ex);
            }
        }
        /// <summary>
        /// 设置降雨
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="RainValue"></param>
        /// <param name="RainTime"></param>
        public void SetRainData(string OnlyId, double RainValue, DateTime RainTime)
        {
            // An unknown id is ignored. The change lives only in memory until SaveRainWaterVData
            // runs.
            if (State_AW_Dic.ContainsKey(OnlyId))
            {
                var aw = State_AW_Dic[OnlyId];
                aw.RainTime = RainTime;
                aw.RainValue = RainValue;
            }
        }
        /// <summary>
        /// 设置水位
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="WaterValue"></param>
        /// <param name="WaterTime"></param>
        public void SetWaterData(string OnlyId, double WaterValue, DateTime WaterTime)
        {
            // Water, like rain, is ignored for ids without a rain/water record and is persisted
            // only by the next save.
            if (State_AW_Dic.ContainsKey(OnlyId))
            {
                var aw = State_AW_Dic[OnlyId];
                aw.WaterTime = WaterTime;
                aw.WaterValue = WaterValue;
            }
        }
        /// <summary>
        /// 设置水雨电压
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="VoitageValue"></param>
        /// <param name="VotageTime"></param>
        public void SetVotageData(string OnlyId, double VoitageValue, DateTime VotageTime)
        {
            // The voltage time set here is the only check in the status loop that applies to every
            // station.
            if (State_AW_Dic.ContainsKey(OnlyId))
            {
                var aw = State_AW_Dic[OnlyId];
                aw.VoitageTime = VotageTime;
                aw.VoitageValue = VoitageValue;
            }
        }
        /// <summary>
        /// 设置土壤
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="SoilValue"></param>
        /// <param name="TZ"></param>
        /// <param name="DTBZ"></param>
        /// <param name="SoilTime"></param>
        public void SetSoilData(string OnlyId, double SoilValue, string TZ, string DTBZ, DateTime SoilTime)
        {
            // TZ picks the A, S or W group and DTBZ picks depth 10, 20 or 40. For example, TZ "S",
            // DTBZ "20" and value 18.5 set Soil_S20 to 18.5. Unmatched codes store nothing, but
            // the strings and SoilTime are still refreshed.
            if (State_Soil_Dic.ContainsKey(OnlyId))
            {
                var soil = State_Soil_Dic[OnlyId];
                if (TZ == "A")
                {
                    if (DTBZ == "10") { soil.soil_Data.Soil_A10 = SoilValue; }
                    else if (DTBZ == "20") { soil.soil_Data.Soil_A20 = SoilValue; }
                    else if (DTBZ == "40") { soil.soil_Data.Soil_A40 = SoilValue; }
                }
                else if (TZ == "S")
                {
                    if (DTBZ == "10") { soil.soil_Data.Soil_S10 = SoilValue; }
                    else if (DTBZ == "20") { soil.soil_Data.Soil_S20 = SoilValue; }
                    else if (DTBZ == "40") { soil.soil_Data.Soil_S40 = SoilValue; }
                }
                else if (TZ == "W")
                {
                    if (DTBZ == "10") { soil.soil_Data.Soil_W10 = SoilValue; }
                    else if (DTBZ == "20") { soil.soil_Data.Soil_W20 = SoilValue; }
                    else if (DTBZ == "40") { soil.soil_Data.Soil_W40 = SoilValue; }
                }
                // Each call rebuilds all three strings from all nine stored values, so one new
                // reading changes only its own slot in the displayed text.
                soil.SoilValue10 = $"A:{soil.soil_Data.Soil_A10} S:{soil.soil_Data.Soil_S10} W:{soil.soil_Data.Soil_W10}";
                soil.SoilValue20 = $"A:{soil.soil_Data.Soil_A20} S:{soil.soil_Data.Soil_S20} W:{soil.soil_Data.Soil_W20}";
                soil.SoilValue40 = $"A:{soil.soil_Data.Soil_A40} S:{soil.soil_Data.Soil_S40} W:{soil.soil_Data.Soil_W40}";
                soil.SoilTime = SoilTime;
            }
        }
        /// <summary>
        /// 设置土壤电压
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="SoilVotageValue"></param>
        /// <param name="SoilTime"></param>
        public void SetSoilVotageData(string OnlyId, double SoilVotageValue, DateTime SoilTime)
        {
            // Soil voltage shares SoilTime with the soil values, so either kind of update moves
            // the displayed soil time.
            if (State_Soil_Dic.ContainsKey(OnlyId))
            {
                var soil = State_Soil_Dic[OnlyId];
                soil.SoilVoitage = SoilVotageValue;
                soil.SoilTime = SoilTime;
            }
        }
        /// <summary>
        /// 设置流速
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="SpeedValue"></param>
        /// <param name="LYSNO"></param>
        /// <param name="SpeedTime"></param>
        public void SetSpeedData(string OnlyId, double SpeedValue, string LYSNO, DateTime SpeedTime)
        {
            if (State_Speed_Dic.ContainsKey(OnlyId))
            {
                var speed = State_Speed_Dic[OnlyId];
                // LYSNO "1" to "5" picks one of five speed slots. Any other code stores no value,
                // but SpeedTime is still updated.
                switch (LYSNO)
                {
                    case "1":
                        speed.Speed1 = SpeedValue;
                        break;
                    case "2":
                        speed.Speed2 = SpeedValue;
                        break;
                    case "3":
                        speed.Speed3 = SpeedValue;
                        break;
                    case "4":
                        speed.Speed4 = SpeedValue;
                        break;
                    case "5":
                        speed.Speed5 = SpeedValue;
                        break;
                }
                speed.SpeedTime = SpeedTime;
            }
        }
        /// <summary>
        /// 设置测速电压
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="SpeedVotageValue"></param>
        /// <param name="SpeedTime"></param>
        public void SetSpeedVotageData(string OnlyId, double SpeedVotageValue, DateTime SpeedTime)
        {
            // Voltage, water and final flow all share SpeedTime, so the displayed time is that of
            // whichever speed update came last.
            if (State_Speed_Dic.ContainsKey(OnlyId))
            {
                var speed = State_Speed_Dic[OnlyId];
                speed.SpeedVoitage = SpeedVotageValue;
                speed.SpeedTime = SpeedTime;
            }
        }
        /// <summary>
        /// 设置测速水位
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="SpeedWaterValue"></param>
        /// <param name="SpeedTime"></param>
        public void SetSpeedWaterData(string OnlyId, double SpeedWaterValue, DateTime SpeedTime)
        {
            if (State_Speed_Dic.ContainsKey(OnlyId))
            {
                var speed = State_Speed_Dic[OnlyId];
                // CurrentWater is the water level stored on the speed record, separate from
                // WaterValue on the rain/water record.
                speed.CurrentWater = SpeedWaterValue;
                speed.SpeedTime = SpeedTime;
            }
        }
        /// <summary>
        /// 设置测速最终流量
        /// </summary>
        /// <param name="OnlyId"></param>
        /// <param name="SpeedFinalFlowValue"></param>
        /// <param name="SpeedTime"></param>
        public void SetSpeedFinalFlowData(string OnlyId, double SpeedFinalFlowValue, DateTime SpeedTime)
        {
            if (State_Speed_Dic.ContainsKey(OnlyId))
            {
                var speed = State_Speed_Dic[OnlyId];
                // FinalFlow is stored as given; nothing here derives it from the speed slots.
                speed.FinalFlow = SpeedFinalFlowValue;
                speed.SpeedTime = SpeedTime;
            }
        }
        #endregion
        #region 数据状态的定时保存
        /// <summary>
        /// 保存雨量状态
        /// </summary>
        public async void SaveRainWaterVData()
        {
            // The whole dictionary is written in one bulk update, including records that have not
            // changed since the last save. As async void, it cannot be awaited by callers.
            try
            {
                var _db = SqlSugarConfig.SysConfigSqlSugar;
                await _db.Updateable(State_AW_Dic.Values.ToList()).ExecuteCommandAsync();
            }
            catch (Exception ex)
            {
                logger.Exception(ex);
            }
        }
        /// <summary>
        /// 保存土壤状态
        /// </summary>
        public async void SaveSoilData()
        {
            try
            {
                var _db = SqlSugarConfig.SysConfigSqlSugar;
                // Soil records are written in bulk in the same way; errors are only logged.
                await _db.Updateable(State_Soil_Dic.Values.ToList()).ExecuteCommandAsync();
            }
            catch (Exception ex)
            {
                logger.Exception(ex);
            }
        }
        /// <summary>
        /// 保存流速状态
        /// </summary>
        public async void SaveSpeedData()
        {
            try
            {
                var _db = SqlSugarConfig.SysConfigSqlSugar;
                // Speed records, including the in-memory SpeedType changes from IndexStateUp,
                // reach the database here.
                await _db.Updateable(State_Speed_Dic.Values.ToList()).ExecuteCommandAsync();
            }
            catch (Exception ex)
            {
                logger.Exception(ex);
            }
        }
        #endregion
    }
}
