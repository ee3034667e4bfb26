/*
 * End-to-end tests of the TCP station listener on Centre.Port. Frames built by Centre.Frame and
 * Centre.Packet are sent, the text reply is checked, and the rain, water-level and voltage rows
 * the listener stores in the background are awaited with Centre.Wait. The cases cover a normal
 * three-packet frame and the AW state it leaves, frames that arrive together or split over two
 * writes, the $ query answered with T030, and frames that must be dropped with no reply and
 * nothing stored.
 */
using System.Net.Sockets;
using System.Text;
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
            // Serial 0x0102 carrying three packets of types 0x0C, 0x0F and 0x05, all for the same
            // time.
            string frame = Centre.Frame(0x0102, 0x01, Centre.Packet(5, 0x0C, time, 100), Centre.Packet(5, 0x0F, time, 250), Centre.Packet(5, 0x05, time, 125));

            string answer = Centre.Send(frame);

            // A normal answer is 96 characters, and its prefix carries the 0102 serial given to
            // Frame.
            Assert.Equal(96, answer.Length);
            Assert.StartsWith("F2F20102001500" + "65", answer);
            var db = SqlSugarConfig.DataSqlSugar;
            var aut = Centre.Wait(() => db.Queryable<YF_DATA_AUT>().First(w => w.STCD == rtu.STCD));
            var wat = Centre.Wait(() => db.Queryable<YF_DATA_WAT>().First(w => w.STCD == rtu.STCD));
            // Voltage is stored under the station's separate STCDV code, not under STCD.
            var vlt = Centre.Wait(() => db.Queryable<YF_DATA_VLT>().First(w => w.STCD == rtu.STCDV));
            Assert.Equal((time, 50.0), (aut.YMDHM, aut.DATA));
            Assert.Equal((time, 12.5, 2.5), (wat.YMDHM, wat.ZR, wat.DATA));
            Assert.Equal((time, 12.5), (vlt.YMDHM, vlt.V));

            // SaveAllState flushes the in-memory state so that YF_STATE_AW can be queried.
            Centre.IndexRtuState.SaveAllState();
            var state = SqlSugarConfig.SysConfigSqlSugar.Queryable<YF_STATE_AW>().First(w => w.OnlyId == rtu.OnlyId);
            Assert.Equal("127.0.0.1", state.SignIp);
            Assert.True(state.SignTime > DateTime.Now.AddMinutes(-1));
            Assert.Equal((50.0, 12.5, 12.5, time), (state.RainValue, state.WaterValue, state.VoitageValue, state.WaterTime));

            // 再次登录只改登录信息
            Assert.Equal("T030", Centre.Send("$005"));
            state = SqlSugarConfig.SysConfigSqlSugar.Queryable<YF_STATE_AW>().First(w => w.OnlyId == rtu.OnlyId);
            Assert.Equal((50.0, 12.5, 12.5, time), (state.RainValue, state.WaterValue, state.VoitageValue, state.WaterTime));
        }

        [Fact]
        public void FramesSplitOverTwoReadsOrSentTogetherAreEachAnswered()
        {
            var rtu = Centre.Register("8", "Z");
            var time = Centre.HourAgo();
            // Three one-packet frames with serials 0, 1 and 2 and times five minutes apart, so
            // each one yields its own water row.
            string[] frames = Enumerable.Range(0, 3).Select(i => Centre.Frame(i, 0x01, Centre.Packet(8, 0x0F, time.AddMinutes(5 * i), 100 + i))).ToArray();
            using var client = new TcpClient("127.0.0.1", Centre.Port);
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = 2000;
            // Reads until the wanted length has arrived. The 2-second read timeout ends the loop
            // with whatever was read, so a missing answer fails the assertion instead of hanging
            // the test.
            string Answers(int length)
            {
                var buffer = new byte[1024];
                string answers = "";
                try
                {
                    while (answers.Length < length)
                    {
                        answers += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer));
                    }
                }
                catch (IOException)
                {
                }
                return answers;
            }

            // Two frames sent in one write must get two answers, 192 characters in all.
            stream.Write(Encoding.ASCII.GetBytes(frames[0] + frames[1]));
            Assert.Equal(192, Answers(192).Length);
            // The third frame is split after 14 characters with a pause between the writes, and it
            // must still get exactly one answer.
            stream.Write(Encoding.ASCII.GetBytes(frames[2].Substring(0, 14)));
            Thread.Sleep(300);
            stream.Write(Encoding.ASCII.GetBytes(frames[2].Substring(14)));
            Assert.Equal(96, Answers(96).Length);

            // All three frames end up stored.
            Assert.NotNull(Centre.Wait(() => SqlSugarConfig.DataSqlSugar.Queryable<YF_DATA_WAT>().Where(w => w.STCD == rtu.STCD).ToList() is { Count: 3 } rows ? rows : null));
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
            // Station 7 is deleted so that its frame comes from an unregistered station.
            await SystemConfig.Instance.DelRtuInfo(SystemUtil.GetOnly("7", Centre.Port));

            // Replacing character 20 with G makes the frame non-hex.
            Assert.Equal("", Centre.Send(frame.Substring(0, 20) + "G" + frame.Substring(21)));
            Assert.Equal("", Centre.Send(Centre.Frame(1, 0x01, Centre.Packet(7, 0x0C, time, 100))));

            // Rows are stored in the background, so the test waits before checking that nothing
            // arrived.
            await Task.Delay(2500);
            Assert.False(SqlSugarConfig.DataSqlSugar.Queryable<YF_DATA_AUT>().Any(w => w.STCD == rtu.STCD));
            Assert.False(SqlSugarConfig.DataSqlSugar.Queryable<YF_DATA_AUT>().Any(w => w.STCD == "ST7"));
        }
    }
}
