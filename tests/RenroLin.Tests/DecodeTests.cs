/*
 * Feeds hand-built datagrams and decoded items through YanYuProtocol and DataWare, then checks
 * what lands in the data and state tables. The cases are solid-state rain and water, flow speed
 * with voltage, soil by depth, telegraph text and the rain increment rules. Each test registers
 * its stations afresh through Centre.Register. Storage runs on background loops, so stored results
 * are read through Centre.Wait.
 */
using RenroLin.Currency;
using RenroLin.Entity.Protocol;
using RenroLin.Entity.SqlSugar.RtuState;
using RenroLin.Entity.SqlSugar.WareData;
using RenroLin.Protocol.ProtocolAnalysis.YanYu;
using Xunit;

namespace RenroLin.Tests
{
    public class DecodeTests
    {
        private readonly SqlSugar.SqlSugarScope data = SqlSugarConfig.DataSqlSugar;

        private readonly SqlSugar.SqlSugarScope config = SqlSugarConfig.SysConfigSqlSugar;

        [Fact]
        public void SolidStateFramesLandAndTheRecallCommandIsBuilt()
        {
            var rtu = Centre.Register("91", "PZ");
            var time = Centre.HourAgo();

            // Command 0x06 with a type 6 solid-state packet is expected to get a 96-character
            // answer. Command 0x07 with a type 7 packet gets none.
            Assert.Equal(96, Centre.YanYuProtocol.HandData(Centre.Port, Centre.Frame(1, 0x06, Centre.RamPacket(91, 6, time, 30)), out _).Length);
            Assert.Equal("", Centre.YanYuProtocol.HandData(Centre.Port, Centre.Frame(2, 0x07, Centre.RamPacket(91, 7, time, 250)), out _));

            // With DWYL 0.5, the 30 counts give the expected 15.0.
            Assert.Equal(15.0, Centre.Wait(() => data.Queryable<YF_RAM_AUT>().First(w => w.STCD == rtu.STCD && w.YMDHM == time)).DATA);
            var wat = Centre.Wait(() => data.Queryable<YF_RAM_WAT>().First(w => w.STCD == rtu.STCD && w.YMDHM == time));
            // The expected values fit 250 read as 2.5, with ZR = BASEHEIGHT 10 + 2.5 = 12.5.
            Assert.Equal((12.5, 2.5), (wat.ZR, wat.DATA));

            // Both times fall in the current year: 4 March 05:00 to 5 March 06:00, station 91.
            string command = YanYuCommand.GetRamData(0x03, rtu.OnlyId, 7, 2, new DateTime(DateTime.Now.Year, 3, 4, 5, 0, 0), new DateTime(DateTime.Now.Year, 3, 5, 6, 0, 0));
            // 流水号7、命令码3、站号0x5B、类型2为0x80、时间 月×0x1000+日×0x80+时×4
            Assert.Equal(("F2F200070015", "0003", "005B0000008032143298"), (command.Substring(0, 12), command.Substring(12, 4), command.Substring(64, 20)));
            // A station key that does not exist yields an empty command.
            Assert.Equal("", YanYuCommand.GetRamData(0x03, "无此站", 7, 2, time, time));
        }

        [Fact]
        public void FlowSpeedAndSpeedVoltageLandInTheirTablesAndState()
        {
            // QTYPE 2 gives the station a speed state row.
            var rtu = Centre.Register("101", "L", 2);
            var time = Centre.HourAgo();

            // Types 0x29, 0x2B and 0x33 carry 150, 80 and 1230. They are expected as speed slot 1
            // = 1.5, slot 3 = 0.8 and voltage 12.3, each value divided by 100.
            Centre.YanYuProtocol.HandData(Centre.Port, Centre.Frame(1, 0x01, Centre.Packet(101, 0x29, time, 150), Centre.Packet(101, 0x2B, time, 80), Centre.Packet(101, 0x33, time, 1230)), out _);

            // The condition waits until both the third speed and the voltage are in the state row,
            // not just the first item.
            var state = Centre.Wait(() => config.Queryable<YF_STATE_SPEED>().First(w => w.OnlyId == rtu.OnlyId && w.SpeedVoitage > 0 && w.Speed3 > 0));
            Assert.Equal((1.5, 0.8, 12.3), (state.Speed1, state.Speed3, state.SpeedVoitage));
            var ls = data.Queryable<YF_DATA_LS>().First(w => w.STCD == rtu.STCD && w.YMDHM == time);
            // Slots the datagram did not fill are expected as -1.0, and the row carries the
            // station's OnlyId.
            Assert.Equal((1.5, -1.0, 0.8, -1.0, -1.0, rtu.OnlyId), (ls.LS1, ls.LS2, ls.LS3, ls.LS4, ls.LS5, ls.OnlyId));
            Assert.Equal(12.3, data.Queryable<YF_DATA_VLT>().First(w => w.STCD == rtu.STCDV && w.YMDHM == time).V);
        }

        [Fact]
        public void SoilItemsLandByTypeAndDepth()
        {
            var rtu = Centre.Register("111", "S");
            var time = Centre.HourAgo();
            // Builds a decoded item directly, bypassing the protocol, with TZ and DTBZ passed
            // through as given.
            EnterDataInfo Item(EnterDataType type, double value, string TZ, string DTBZ) => new EnterDataInfo { DataType = type, RtuInfo = rtu, Data = value, RealData = value, DataTime = time, DataArrivalTime = DateTime.Now, TZ = TZ, DTBZ = DTBZ };

            Centre.DataWare.AddDataQueue(new List<EnterDataInfo> { Item(EnterDataType.Soil, 23.5, "A", "10"), Item(EnterDataType.Soil, 18.2, "S", "20"), Item(EnterDataType.SoilVoltage, 12.1, null, null) });

            var state = Centre.Wait(() => config.Queryable<YF_STATE_SOIL>().First(w => w.OnlyId == rtu.OnlyId && w.SoilVoitage > 0));
            // Each depth field lists A, S and W, with 0 for letters not reported at that depth.
            Assert.Equal(("A:23.5 S:0 W:0", "A:0 S:18.2 W:0", 12.1), (state.SoilValue10, state.SoilValue20, state.SoilVoitage));
            var rows = data.Queryable<YF_DATA_SS>().Where(w => w.STCD == rtu.STCD).OrderBy(o => o.TZ).ToList();
            Assert.Equal(new[] { ("A", "10", 23.5), ("S", "20", 18.2) }, rows.Select(s => (s.TZ, s.DTBZ, s.SOIL)));
        }

        [Fact]
        public void TelegraphIsAnsweredForTheStationItNamesAndDecodedToItsText()
        {
            var rtu = Centre.Register("121", "P");
            // The body is 0x00 and 121 followed by the ASCII bytes of HELLO!, 8 bytes in all, so
            // the header word count is 5.
            string frame = Centre.Frame(1, 0x02, new byte[] { 0x00, 121 }, "HELLO!".Select(c => (byte)c).ToArray());

            Assert.Equal(96, Centre.YanYuProtocol.HandData(Centre.Port, frame, out string OnlyId).Length);
            // The OnlyId from HandData is expected to match no registered station, yet decoding
            // still ties the telegraph to station 121.
            Assert.Null(SystemConfig.Instance.GetRtuInfo(OnlyId));

            var items = YanYuProtocol.DoDecodeData(new ProDatagramInfo { OnlyId = OnlyId, Port = Centre.Port, DataStr = frame, DatagramType = DatagramType.YanYu });
            var telegraph = Assert.Single(items, item => item.DataType == EnterDataType.Telegraph);
            Assert.Equal(("电报", "HELLO!", rtu.OnlyId), (telegraph.TypeName, telegraph.SetFeaStr, telegraph.RtuInfo.OnlyId));
        }

        [Fact]
        public void RainIncrementsFollowTheRulesForFirstNormalJumpBackwardTimeAndRollover()
        {
            var rtu = Centre.Register("131", "P");
            var start = Centre.HourAgo().AddMinutes(-30);
            EnterDataInfo Rain(int minutes, double value) => new EnterDataInfo { DataType = EnterDataType.RainFall, RtuInfo = rtu, Data = value, DataTime = start.AddMinutes(minutes), DataArrivalTime = DateTime.Now };
            // Polls until exactly count rows exist, so each batch is stored before the next one is
            // queued.
            List<YF_DATA_AUT> Rows(int count) => Centre.Wait(() => data.Queryable<YF_DATA_AUT>().Where(w => w.STCD == rtu.STCD).OrderBy(o => o.YMDHM).ToList() is var rows && rows.Count == count ? rows : null);

            Centre.DataWare.AddDataQueue(new List<EnterDataInfo> { Rain(0, 10), Rain(5, 11.5), Rain(10, 71.5) });
            // Waiting here makes the minute-7 item arrive after minute 10 is already stored.
            Rows(3);
            Centre.DataWare.AddDataQueue(new List<EnterDataInfo> { Rain(7, 72) });
            Rows(4);
            // 计数翻转：1 + 4095×0.5 - 2047 = 1.5
            Centre.DataWare.AddDataQueue(new List<EnterDataInfo> { Rain(12, 2047), Rain(14, 1) });

            // Each tuple holds minutes after start, DATATYPE and DTRN. The first value and the
            // normal step of 1.5 are C. The jump from 11.5 to 71.5, the earlier time at minute 7
            // and the jump to 2047 are E with 0. The drop from 2047 to 1 is C with 1.5.
            var expected = new[] { (0, "C", 0.0), (5, "C", 1.5), (7, "E", 0.0), (10, "E", 0.0), (12, "E", 0.0), (14, "C", 1.5) };
            Assert.Equal(expected, Rows(6).Select(s => ((int)(s.YMDHM - start).TotalMinutes, s.DATATYPE, s.DTRN)));
        }
    }
}
