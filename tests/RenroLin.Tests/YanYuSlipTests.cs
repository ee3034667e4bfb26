/*
 * Calls YanYuProtocol.HandData directly, without a socket, to check three protocol paths. The
 * first is a coded station number appended to a frame or to a $ query. The second is counter-based
 * RAM rain rows measured against the previous stored row. The third is verification mode, which
 * answers a frame only when it repeats. Stored rows are awaited with Centre.Wait, and the global
 * verification setting is put back in a finally.
 */
using RenroLin.Currency;
using RenroLin.Entity.SqlSugar.WareData;
using Xunit;

namespace RenroLin.Tests
{
    public class YanYuSlipTests
    {
        [Fact]
        public void CodedStationNumberIsDecodedAndTheTextBeforeItHandled()
        {
            // #1-DLLggb* 按解密步骤得 1,'-'-0x28=5,'D'-'A'=3,0x100-0xBB=0x45,'g'-'a'=6,0x64-0x16=78
            var rtu = Centre.Register("15345678", "P");
            var time = Centre.HourAgo();
            // The packet names station 7, but the coded text after the frame resolves to the
            // registered station, as both out ids show.
            string frame = Centre.Frame(1, 0x01, Centre.Packet(7, 0x0C, time, 40)) + "#1-DLLggb*";

            string answer = Centre.YanYuProtocol.HandData(Centre.Port, frame, out string frameOnlyId);
            Centre.YanYuProtocol.HandData(Centre.Port, "$005007#1-DLLggb*", out string dollarOnlyId);

            Assert.Equal((rtu.OnlyId, rtu.OnlyId), (frameOnlyId, dollarOnlyId));
            Assert.Equal(96, answer.Length);
            var aut = Centre.Wait(() => SqlSugarConfig.DataSqlSugar.Queryable<YF_DATA_AUT>().First(w => w.STCD == rtu.STCD));
            Assert.Equal(20.0, aut.DATA);
        }

        [Fact]
        public void RamRainRowsLandMeasuredFromTheStationsPreviousRow()
        {
            var rtu = Centre.Register("21", "P");
            var time = Centre.HourAgo();
            // The row seeded an hour earlier gives the first new reading its baseline, and it is
            // also why four rows are awaited.
            SqlSugarConfig.DataSqlSugar.Insertable(new YF_RAM_AUT { STCD = rtu.STCD, YMDHM = time.AddHours(-1), DATA = 2040, DATATYPE = "C" }).ExecuteCommand();

            // 2045 比库里的 2040 涨 5；2047 比同批上一条涨 2；1 是计数翻转，1 + 4095×0.5 - 2047 = 1.5
            string frame = Centre.Frame(1, 0x06, Centre.RamPacket(21, 6, time, 4090), Centre.RamPacket(21, 6, time.AddMinutes(30), 4094), Centre.RamPacket(21, 6, time.AddMinutes(40), 2));
            Assert.Equal(96, Centre.YanYuProtocol.HandData(Centre.Port, frame, out _).Length);

            var rows = Centre.Wait(() => SqlSugarConfig.DataSqlSugar.Queryable<YF_RAM_AUT>().Where(w => w.STCD == rtu.STCD).ToList() is { Count: 4 } list ? list : null);
            Assert.NotNull(rows);
            // Filtering from time onward drops the seeded row.
            Assert.Equal(new[] { (2045.0, 5.0, "C"), (2047.0, 2.0, "C"), (1.0, 1.5, "C") }, rows.Where(w => w.YMDHM >= time).OrderBy(o => o.YMDHM).Select(s => (s.DATA, s.DTRN, s.DATATYPE)));
        }

        [Fact]
        public async Task VerificationAnswersTheSecondOfTwoEqualFramesOnly()
        {
            Centre.Register("22", "P");
            var time = Centre.HourAgo();
            await SystemConfig.Instance.SetIsVerification(true);
            try
            {
                // The serials differ but the value does not, so the first three sends count as
                // equal frames.
                string Send(int serial, int value) => Centre.YanYuProtocol.HandData(Centre.Port, Centre.Frame(serial, 0x01, Centre.Packet(22, 0x0C, time, value)), out _);
                // The first frame of a pair gets no answer and the second equal one is answered.
                // The third starts a new pair, and a changed value is not answered either.
                Assert.Equal("", Send(1, 10));
                Assert.Equal(96, Send(2, 10).Length);
                Assert.Equal("", Send(3, 10));
                Assert.Equal("", Send(4, 11));
            }
            finally
            {
                await SystemConfig.Instance.SetIsVerification(false);
            }
        }
    }
}
