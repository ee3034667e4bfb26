/*
 * Checks that SystemConfig setters, station add, edit, move and delete, bulk import, port
 * management and per-station table saves change both the in-memory configuration and the
 * configuration database. They also check that IndexRtuState keeps matching state rows. The tests
 * run against the shared Centre setup and the real databases. Each one first clears what an
 * earlier run may have left and restores any global settings it changes.
 */
using System.Data;
using RenroLin.Currency;
using RenroLin.Entity.RtuState;
using RenroLin.Entity.SqlSugar.Config;
using RenroLin.Entity.SqlSugar.Gprs;
using RenroLin.Entity.SqlSugar.RtuInfo;
using RenroLin.Entity.SqlSugar.RtuState;
using RenroLin.Event.IndexMessage.RtuState;
using Xunit;

namespace RenroLin.Tests
{
    public class ConfigTests
    {
        private readonly SystemConfig config = SystemConfig.Instance;

        private readonly SqlSugar.SqlSugarScope db = SqlSugarConfig.SysConfigSqlSugar;

        [Fact]
        public async Task SettingsChangeInMemoryAndInTheDatabase()
        {
            // The current settings row is saved so the finally block can put every value back,
            // even after a failed assertion.
            var before = db.Queryable<YF_SYS_INFO>().First();
            try
            {
                Assert.True(await config.SetIsVerification(true));
                Assert.True(await config.SetIsStatute(true));
                Assert.True(await config.SetRtuStateTime(2));
                Assert.True(await config.SetSpeedTime(15));
                Assert.True(await config.SetSysPasswordAsync("新密码"));
                Assert.True(await config.SetRainAbnormalHour(2));
                Assert.True(await config.SetWaterAbnormalHour(3));
                Assert.True(await config.SetVoltageAbnormalHour(4));

                var row = db.Queryable<YF_SYS_INFO>().First();
                var expected = (true, true, 2, 15, "新密码", 2, 3, 4);
                // The stored row and the in-memory values are both compared against the same
                // tuple, so a setter that updates only one side fails.
                Assert.Equal(expected, (row.IsVerification, row.IsStatute, row.RtuStateTime, row.SpeedTime, row.SysPassword, row.RainAbnormalHour, row.WaterAbnormalHour, row.VoltageAbnormalHour));
                var abnormal = config.IndexAbnormalHour;
                // IndexAbnormalHour groups the three abnormal-hour values that are read from
                // config here.
                Assert.Equal(expected, (config.IsVerification, config.IsStatute, config.RtuStateTime, config.SpeedTime, config.SysPassword, abnormal.RainAbnormalHour, abnormal.WaterAbnormalHour, abnormal.VoltageAbnormalHour));
            }
            finally
            {
                await config.SetIsVerification(before.IsVerification);
                await config.SetIsStatute(before.IsStatute);
                await config.SetRtuStateTime(before.RtuStateTime);
                await config.SetSpeedTime(before.SpeedTime);
                await config.SetSysPasswordAsync(before.SysPassword);
                await config.SetRainAbnormalHour(before.RainAbnormalHour);
                await config.SetWaterAbnormalHour(before.WaterAbnormalHour);
                await config.SetVoltageAbnormalHour(before.VoltageAbnormalHour);
            }
        }

        [Fact]
        public async Task StationsAreAddedChangedMovedAndDeletedWithTheirStateRows()
        {
            // The move target is built first so that its key, station 32 on port 5002, can be
            // cleared from configuration and state before the test runs.
            var moved = new Rtu_Info { OnlyId = SystemUtil.GetOnly("32", 5002), RTUNM = "迁移", PORT = 5002, STID = "32", STCD = "ST32", INFO_NO = "PS", QTYPE = 1, RTUTYPE = "" };
            await config.DelRtuInfo(moved.OnlyId);
            Centre.IndexRtuState.IndexStateDelRtu(moved.OnlyId);
            // Station 31 gets INFO_NO PS and QTYPE 1. Station 36 gets INFO_NO Z and the default
            // QTYPE 0.
            var rtu = Centre.Register("31", "PS", 1);
            var water = Centre.Register("36", "Z");
            (bool, bool, bool) StateRows(string OnlyId) => (db.Queryable<YF_STATE_AW>().Any(w => w.OnlyId == OnlyId), db.Queryable<YF_STATE_SOIL>().Any(w => w.OnlyId == OnlyId), db.Queryable<YF_STATE_SPEED>().Any(w => w.OnlyId == OnlyId));
            // The test expects the PS station with QTYPE 1 to get rows in all three tables, and
            // the Z station only in AW.
            Assert.Equal((true, true, true), StateRows(rtu.OnlyId));
            Assert.Equal((true, false, false), StateRows(water.OnlyId));
            // STIDINT is expected to hold STID as a number, here 31.
            Assert.Equal(31, config.GetRtuInfo(rtu.OnlyId).STIDINT);

            rtu.RTUNM = "改名";
            Assert.True(await config.UpRtuInfo(rtu.OnlyId, rtu));
            Assert.Equal("改名", db.Queryable<Rtu_Info>().First(w => w.OnlyId == rtu.OnlyId).RTUNM);

            // Passing a record with a different OnlyId under the old key moves the station.
            // Afterwards only the new key resolves, and the cached record is the very object
            // passed in. The old database row and its state rows are gone, and the new key has all
            // three state rows.
            Assert.True(await config.UpRtuInfo(rtu.OnlyId, moved));
            // The configuration and the state are updated by separate calls, so IndexRtuState must
            // also be told about the move.
            Centre.IndexRtuState.IndexStateUp(rtu.OnlyId, moved);
            Assert.Null(config.GetRtuInfo(rtu.OnlyId));
            Assert.Same(moved, config.GetRtuInfo(moved.OnlyId));
            Assert.Equal(32, moved.STIDINT);
            Assert.Equal((false, false, false), StateRows(rtu.OnlyId));
            Assert.Equal((true, true, true), StateRows(moved.OnlyId));
            Assert.False(db.Queryable<Rtu_Info>().Any(w => w.OnlyId == rtu.OnlyId));
            // In the refresh event, RtuNm is expected to be the name followed by the station
            // number in brackets. WaitRows waits up to 10 seconds for a refresh that shows it.
            Assert.NotNull(Centre.WaitRows<RainWaterEvent, RainWaterRtuData>(rows => rows.Any(o => o.OnlyId == moved.OnlyId && o.RtuNm == "迁移(32)")));

            Centre.IndexRtuState.IndexStateDelRtu(water.OnlyId);
            Assert.True(await config.DelRtuInfo(water.OnlyId));
            // Deleting the same station a second time returns false.
            Assert.False(await config.DelRtuInfo(water.OnlyId));
            Assert.Null(config.GetRtuInfo(water.OnlyId));
            Assert.Equal((false, false, false), StateRows(water.OnlyId));
            // Clears the moved station so it does not carry into later runs.
            await config.DelRtuInfo(moved.OnlyId);
        }

        [Fact]
        public async Task ImportedStationsGetStateRowsAndUnregisteredRowsAreSkipped()
        {
            var table = new DataTable();
            foreach (var column in "RTUNM,PORT,STID,STCD,STCDV,INFO_NO,DWYL,BASEHEIGHT,RTUTYPE,R_ADD,W_ADD,RTU_FACTORY,RTU_SN,M_OnlyId_RTUNM,M_OnlyId,GRADE,FIAG,AUTOTIME,QTYPE,TOSQLTYPE".Split(','))
            {
                table.Columns.Add(column);
            }
            // DWYL "0.54" and BASEHEIGHT "10.126" are given with more precision than the stored
            // values the test expects.
            table.Rows.Add("导入33", Centre.Port, "33", "ST33", "V33", "P", "0.54", "10.126", "", 5, 1, "", "", "", "", 1, 0, 60, 0, 0);
            table.Rows.Add("导入34", Centre.Port, "34", "ST34", "V34", "S", "0.5", "0", "", 5, 1, "", "", "", "", 1, 0, 60, 2, 0);
            // Clears stations 33 to 35 from state and configuration, so the import starts from
            // nothing.
            foreach (var stid in new[] { "33", "34", "35" })
            {
                Centre.IndexRtuState.IndexStateDelRtu(SystemUtil.GetOnly(stid, Centre.Port));
                await config.DelRtuInfo(SystemUtil.GetOnly(stid, Centre.Port));
            }

            Assert.True(await config.ImportRtuInfo(table));
            // Station 35 is added to the table only after the import, so it reaches IndexStateAdd
            // without being in the configuration.
            table.Rows.Add("未登记35", Centre.Port, "35", "ST35", "V35", "P", "0.5", "0", "", 5, 1, "", "", "", "", 1, 0, 60, 0, 0);
            Centre.IndexRtuState.IndexStateAdd(table);

            var imported = db.Queryable<Rtu_Info>().First(w => w.OnlyId == SystemUtil.GetOnly("33", Centre.Port));
            // The import is expected to store DWYL 0.54 as 0.5 and BASEHEIGHT 10.126 as 10.13.
            Assert.Equal(("导入33", 0.5, 10.13), (imported.RTUNM, imported.DWYL, imported.BASEHEIGHT));
            Assert.Equal(33, config.GetRtuInfo(imported.OnlyId).STIDINT);
            Assert.NotNull(config.GetRtuInfo(SystemUtil.GetOnly("34", Centre.Port)));
            Assert.True(db.Queryable<YF_STATE_AW>().Any(w => w.OnlyId == imported.OnlyId));
            // The S station with QTYPE 2 is expected to get SOIL and SPEED rows.
            Assert.True(db.Queryable<YF_STATE_SOIL>().Any(w => w.OnlyId == SystemUtil.GetOnly("34", Centre.Port)));
            Assert.True(db.Queryable<YF_STATE_SPEED>().Any(w => w.OnlyId == SystemUtil.GetOnly("34", Centre.Port)));
            // The row that was never imported must get no state row.
            Assert.False(db.Queryable<YF_STATE_AW>().Any(w => w.OnlyId == SystemUtil.GetOnly("35", Centre.Port)));
        }

        [Fact]
        public async Task PortsMoveEnableAndDeleteWithTheirParent()
        {
            // Ports 7101 to 7109 are used only by this test. Any left over from a failed run are
            // deleted first.
            GprsInfo Leftover() => config.GprsInfos.FirstOrDefault(w => w.TcpServerPort > 7100 && w.TcpServerPort < 7110);
            for (var left = Leftover(); left != null; left = Leftover())
            {
                await config.DeletePortInfo(left.TcpServerId);
            }
            var parent = new GprsInfo { TcpServerId = Guid.NewGuid(), TcpServerPort = 7101, IsEnable = true };
            // Children refer to their parent by its port number in IsExisParentPort.
            var child1 = new GprsInfo { TcpServerId = Guid.NewGuid(), TcpServerPort = 7102, IsEnable = true, IsExisParentPort = 7101 };
            var child2 = new GprsInfo { TcpServerId = Guid.NewGuid(), TcpServerPort = 7103, IsEnable = true, IsExisParentPort = 7101 };
            Assert.True(await config.AddPortInfo(parent));
            Assert.True(await config.AddPortInfo(child1));
            Assert.True(await config.AddPortInfo(child2));
            GprsInfo Stored(GprsInfo gprs) => db.Queryable<GprsInfo>().First(w => w.TcpServerId == gprs.TcpServerId);

            // Moving the parent to 7105 and disabling it is expected to carry both changes to
            // child2.
            Assert.True(await config.UpdatePortInfo(new GprsInfo { TcpServerId = parent.TcpServerId, TcpServerPort = 7105, IsEnable = false }));
            Assert.Equal((7105, false), (Stored(parent).TcpServerPort, Stored(parent).IsEnable));
            Assert.Equal((7105, false), (Stored(child2).IsExisParentPort, Stored(child2).IsEnable));

            // Re-enabling child1 is expected to enable the parent again while child2 stays
            // disabled.
            Assert.True(await config.UpdatePortInfo(new GprsInfo { TcpServerId = child1.TcpServerId, TcpServerPort = 7102, IsEnable = true }));
            Assert.Equal((true, true, false), (Stored(parent).IsEnable, Stored(child1).IsEnable, Stored(child2).IsEnable));
            // Updating an id that was never stored returns false.
            Assert.False(await config.UpdatePortInfo(new GprsInfo { TcpServerId = Guid.NewGuid(), TcpServerPort = 7109 }));

            // Deleting the parent is expected to delete both children as well.
            Assert.True(await config.DeletePortInfo(parent.TcpServerId));
            Assert.Null(Stored(child1));
            Assert.Null(Stored(child2));
            Assert.Null(Leftover());
        }

        [Fact]
        public async Task FlowTablesSoilAndSqlSettingsAreSaved()
        {
            // Station 41 is never registered; these tables are saved by OnlyId alone.
            string OnlyId = SystemUtil.GetOnly("41", Centre.Port);
            var lsyInfos = new List<YF_LSY_INFO> { new YF_LSY_INFO { OnlyId = OnlyId, ID = 1, L = 5, XS = 0.9 }, new YF_LSY_INFO { OnlyId = OnlyId, ID = 2, L = 15, XS = 0.8 } };
            var lsyDms = new List<YF_LSY_DM> { new YF_LSY_DM { OnlyId = OnlyId, ID = 1, L = 0, H = 5 }, new YF_LSY_DM { OnlyId = OnlyId, ID = 2, L = 20, H = 5 } };
            var zqrlsyns = new List<ST_ZQRLSYN_B> { new ST_ZQRLSYN_B { OnlyId = OnlyId, PTNO = 1, Z = 11, Q = 100 } };
            Assert.True(await config.UpLsyInfo(OnlyId, lsyInfos));
            // Saving a shorter list replaces the earlier rows instead of merging. One row is then
            // left in memory and in the database.
            Assert.True(await config.UpLsyInfo(OnlyId, lsyInfos.Take(1).ToList()));
            Assert.True(await config.UpLsyDm(OnlyId, lsyDms));
            Assert.True(await config.UpZqrlsyn(OnlyId, zqrlsyns));
            Assert.Single(config.GetLsyInfo(OnlyId));
            Assert.Single(db.Queryable<YF_LSY_INFO>().Where(w => w.OnlyId == OnlyId).ToList());
            // The getters return the very list that was saved, not a copy.
            Assert.Same(lsyDms, config.GetLsyDm(OnlyId));
            Assert.Equal(2, db.Queryable<YF_LSY_DM>().Where(w => w.OnlyId == OnlyId).ToList().Count);
            Assert.Equal(100, db.Queryable<ST_ZQRLSYN_B>().First(w => w.OnlyId == OnlyId).Q);
            Assert.Same(zqrlsyns, config.GetZqrlsyn(OnlyId));
            // An OnlyId that was never saved returns null. An OnlyId saved with an empty list
            // returns an empty list.
            Assert.Null(config.GetLsyInfo("无此站"));
            Assert.True(await config.UpLsyInfo(OnlyId, new List<YF_LSY_INFO>()));
            Assert.True(await config.UpLsyDm(OnlyId, new List<YF_LSY_DM>()));
            Assert.True(await config.UpZqrlsyn(OnlyId, new List<ST_ZQRLSYN_B>()));
            Assert.Equal((0, 0, 0), (config.GetLsyInfo(OnlyId).Count, config.GetLsyDm(OnlyId).Count, config.GetZqrlsyn(OnlyId).Count));

            // A fresh OnlyId on each run keeps the single-row check independent of earlier runs.
            var soil = new Soil_Info { OnlyId = "墒情" + Guid.NewGuid() };
            Assert.True(await config.SaveSoilInfo(soil));
            // Saving the same record twice is expected to leave one row.
            Assert.True(await config.SaveSoilInfo(soil));
            Assert.Same(soil, config.GetSoilInfo(soil.OnlyId));
            Assert.Single(db.Queryable<Soil_Info>().Where(w => w.OnlyId == soil.OnlyId).ToList());

            var sqlList = new List<YF_SQL_INFO> { new YF_SQL_INFO { SqlIp = "127.0.0.1", SqlName = "水文" }, new YF_SQL_INFO { SqlIp = "127.0.0.1", SqlName = "墒情" } };
            Assert.True(await config.SaveSqlList(sqlList));
            Assert.Same(sqlList, config.Sql_Infos);
            // The whole table is replaced, and names are expected to read back in the order they
            // were saved.
            Assert.Equal(new[] { "水文", "墒情" }, db.Queryable<YF_SQL_INFO>().ToList().Select(s => s.SqlName));
            Assert.True(await config.SaveSqlList(new List<YF_SQL_INFO>()));
            // An empty list clears the cached list as well.
            Assert.Empty(config.Sql_Infos);
        }
    }
}
