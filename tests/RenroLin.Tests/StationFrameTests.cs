using RenroLin.Currency;
using RenroLin.Entity.SqlSugar.RtuState;
using RenroLin.Entity.SqlSugar.WareData;
using Xunit;

namespace RenroLin.Tests
{
    public class StationFrameTests
    {
        [Fact]
        public void FrameOverTcpIsAnsweredStoredAndKeptInState()
        {
            var rtu = Centre.Register("5", "PZ");
            var time = Centre.HourAgo();
            string frame = Centre.Frame(0x0102, 0x01, Centre.Packet(5, 0x0C, time, 100), Centre.Packet(5, 0x0F, time, 250), Centre.Packet(5, 0x05, time, 125));

            string answer = Centre.Send(frame);

            Assert.Equal(96, answer.Length);
            Assert.StartsWith("F2F20102001500" + "65", answer);
            var db = SqlSugarConfig.DataSqlSugar;
            var aut = Centre.Wait(() => db.Queryable<YF_DATA_AUT>().First(w => w.STCD == rtu.STCD));
            var wat = Centre.Wait(() => db.Queryable<YF_DATA_WAT>().First(w => w.STCD == rtu.STCD));
            var vlt = Centre.Wait(() => db.Queryable<YF_DATA_VLT>().First(w => w.STCD == rtu.STCDV));
            Assert.Equal((time, 50.0), (aut.YMDHM, aut.DATA));
            Assert.Equal((time, 12.5, 2.5), (wat.YMDHM, wat.ZR, wat.DATA));
            Assert.Equal((time, 12.5), (vlt.YMDHM, vlt.V));

            Centre.IndexRtuState.SaveAllState();
            var state = SqlSugarConfig.SysConfigSqlSugar.Queryable<YF_STATE_AW>().First(w => w.OnlyId == rtu.OnlyId);
            Assert.Equal("127.0.0.1", state.SignIp);
            Assert.True(state.SignTime > DateTime.Now.AddMinutes(-1));
            Assert.Equal((50.0, 12.5, 12.5, time), (state.RainValue, state.WaterValue, state.VoitageValue, state.WaterTime));
        }

        [Fact]
        public void DollarQueryIsAnsweredT030()
        {
            Assert.Equal("T030", Centre.Send("$005"));
        }

        [Fact]
        public async Task NonHexOrUnregisteredFrameGetsNoAnswerAndStoresNothing()
        {
            var rtu = Centre.Register("6", "PZ");
            var time = Centre.HourAgo();
            string frame = Centre.Frame(1, 0x01, Centre.Packet(6, 0x0C, time, 100));
            await SystemConfig.Instance.DelRtuInfo(SystemUtil.GetOnly("7", Centre.Port));

            Assert.Equal("", Centre.Send(frame.Substring(0, 20) + "G" + frame.Substring(21)));
            Assert.Equal("", Centre.Send(Centre.Frame(1, 0x01, Centre.Packet(7, 0x0C, time, 100))));

            await Task.Delay(2500);
            Assert.False(SqlSugarConfig.DataSqlSugar.Queryable<YF_DATA_AUT>().Any(w => w.STCD == rtu.STCD));
            Assert.False(SqlSugarConfig.DataSqlSugar.Queryable<YF_DATA_AUT>().Any(w => w.STCD == "ST7"));
        }
    }
}
