/*
 * Integration tests that seed a station's configuration and data rows through the shared SqlSugar
 * scopes and SystemConfig, then poll with Centre.Wait until background work has written the
 * expected flow. One test runs FlowMeter over a cross-section table and flow-meter rows. The other
 * feeds water-level packets through YanYuProtocol and checks interpolation in a stage-discharge
 * table. Each test registers its own station number, so its rows can be filtered by that station's
 * STCD or OnlyId.
 */
using RenroLin.Currency;
using RenroLin.Entity.SqlSugar.RtuInfo;
using RenroLin.Entity.SqlSugar.RtuState;
using RenroLin.Entity.SqlSugar.WareData;
using RenroLin.Protocol.Warehousing;
using Xunit;

namespace RenroLin.Tests
{
    public class FlowTests
    {
        private readonly SqlSugar.SqlSugarScope data = SqlSugarConfig.DataSqlSugar;

        [Fact]
        public async Task FlowMeterComputesSectionAreaAndFlowOfTheLastDay()
        {
            var rtu = Centre.Register("71", "Z", 2);
            var time = Centre.HourAgo();
            await SystemConfig.Instance.UpLsyInfo(rtu.OnlyId, new List<YF_LSY_INFO> { new YF_LSY_INFO { OnlyId = rtu.OnlyId, ID = 1, L = 10, XS = 0.9 } });
            await SystemConfig.Instance.UpLsyDm(rtu.OnlyId, new List<YF_LSY_DM> { new YF_LSY_DM { OnlyId = rtu.OnlyId, ID = 1, L = 0, H = 5 }, new YF_LSY_DM { OnlyId = rtu.OnlyId, ID = 2, L = 10, H = 0 }, new YF_LSY_DM { OnlyId = rtu.OnlyId, ID = 3, L = 20, H = 5 } });
            // Two flow-meter rows five minutes apart. Only the first has a water-level row at the
            // same YMDHM (inserted below), and the test later expects the second row to keep Q at
            // 0.
            foreach (var ymdhm in new[] { time, time.AddMinutes(5) })
            {
                // Only LS1 carries a positive value; the other LS fields are set to -1.
                data.Insertable(new YF_DATA_LS { OnlyId = rtu.OnlyId, STCD = rtu.STCD, YMDHM = ymdhm, LS1 = 1.5, LS2 = -1, LS3 = -1, LS4 = -1, LS5 = -1 }).ExecuteCommand();
            }
            data.Insertable(new YF_DATA_WAT { STCD = rtu.STCD, YMDHM = time, ZR = 4 }).ExecuteCommand();

            // FlowStart is left running without an await, so its results can only be seen by
            // polling the database.
            _ = new FlowMeter(Centre.IndexRtuState, Centre.Logger).FlowStart();

            // 水位4的V形断面：水面宽16，面积32；流量 32 × 1.5 × 0.9
            var ls = Centre.Wait(() => data.Queryable<YF_DATA_LS>().First(w => w.STCD == rtu.STCD && w.YMDHM == time && w.Q > 0));
            Assert.Equal((4.0, 32.0, 43.2), (ls.Z, ls.MJ, ls.Q));
            Assert.Equal(43.2, data.Queryable<YF_DATA_WAT>().First(w => w.STCD == rtu.STCD).Q);
            Assert.Equal(0, data.Queryable<YF_DATA_LS>().First(w => w.STCD == rtu.STCD && w.YMDHM == time.AddMinutes(5)).Q);
            // SaveSpeedData writes the in-memory speed state to YF_STATE_SPEED, so FinalFlow can
            // be read back from the config database.
            Centre.IndexRtuState.SaveSpeedData();
            Assert.Equal(43.2, SqlSugarConfig.SysConfigSqlSugar.Queryable<YF_STATE_SPEED>().First(w => w.OnlyId == rtu.OnlyId).FinalFlow);

            // SpeedTime is shared global config. With it at 0, a new FlowStart task is expected to
            // finish within 3 seconds, and the finally puts back the old value for the other
            // tests.
            int speedTime = SystemConfig.Instance.SpeedTime;
            await SystemConfig.Instance.SetSpeedTime(0);
            try
            {
                var stopped = new FlowMeter(Centre.IndexRtuState, Centre.Logger).FlowStart();
                Assert.Same(stopped, await Task.WhenAny(stopped, Task.Delay(3000)));
            }
            finally
            {
                await SystemConfig.Instance.SetSpeedTime(speedTime);
            }
        }

        [Fact]
        public async Task StageDischargeGivesTheFlowOfAReservoirWaterLevel()
        {
            var rtu = Centre.Register("81", "Z", 1);
            var time = Centre.HourAgo();
            // Two table points, (11, 100) and (21, 300), bracket the second packet's level but not
            // the first.
            await SystemConfig.Instance.UpZqrlsyn(rtu.OnlyId, new List<ST_ZQRLSYN_B> { new ST_ZQRLSYN_B { OnlyId = rtu.OnlyId, PTNO = 1, Z = 11, Q = 100 }, new ST_ZQRLSYN_B { OnlyId = rtu.OnlyId, PTNO = 2, Z = 21, Q = 300 } });

            // 水位 10.5 低于关系表，12.5 插值 ((21-12.5)×100 + (12.5-11)×300) / 10 = 130
            Centre.YanYuProtocol.HandData(Centre.Port, Centre.Frame(1, 0x01, Centre.Packet(81, 0x0F, time, 50), Centre.Packet(81, 0x0F, time.AddMinutes(5), 250)), out _);

            // Polls until the speed state has a positive FinalFlow, which only the in-range level
            // produces.
            var state = Centre.Wait(() => SqlSugarConfig.SysConfigSqlSugar.Queryable<YF_STATE_SPEED>().First(w => w.OnlyId == rtu.OnlyId && w.FinalFlow > 0));
            Assert.Equal((130.0, 12.5), (state.FinalFlow, state.CurrentWater));
            var wats = data.Queryable<YF_DATA_WAT>().Where(w => w.STCD == rtu.STCD).OrderBy(o => o.YMDHM).ToList();
            // The below-table level is still stored, with Q 0 rather than skipped, so both rows
            // appear in time order.
            Assert.Equal(new[] { (10.5, 0.0), (12.5, 130.0) }, wats.Select(s => (s.ZR, s.Q)));
        }
    }
}
