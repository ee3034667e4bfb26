/*
 * Tests for the live state rows that IndexRtuState publishes as Prism events, and for MessageWare,
 * which passes received messages to subscribers and to a daily REC log file. The state tests
 * register stations, set values with chosen ages, and change SystemConfig thresholds inside
 * try/finally so the shared config is put back. They then wait for a published row set that
 * matches. The message test uses its own EventAggregator and a unique tag, so only its own
 * messages are counted.
 */
using Prism.Events;
using RenroLin.Currency;
using RenroLin.Entity.RtuState;
using RenroLin.Entity.SqlSugar.Rec;
using RenroLin.Event.IndexMessage.RtuState;
using RenroLin.Event.Msg;
using RenroLin.Protocol.Warehousing;
using Xunit;

namespace RenroLin.Tests
{
    public class StateAndLogTests
    {
        [Fact]
        public async Task LiveStateRowsArePublishedSortedWithTheirStatus()
        {
            // Registered out of order (53 before 51 and 52), so the assertion below checks that
            // rows arrive sorted by station number.
            var late = Centre.Register("53", "Z");
            var rain = Centre.Register("51", "P");
            var voltage = Centre.Register("52", "Z");
            var soil = Centre.Register("54", "S", 2);
            Centre.IndexRtuState.SetRainData(rain.OnlyId, 3.5, DateTime.Now.AddHours(-1));
            // The water and voltage readings are 30 hours old. The water one is expected to mark
            // station 53 as Err, while voltage of the same age stays Normal once the voltage limit
            // is raised to 48 hours.
            Centre.IndexRtuState.SetWaterData(late.OnlyId, 12, DateTime.Now.AddHours(-30));
            Centre.IndexRtuState.SetVotageData(voltage.OnlyId, 12, DateTime.Now.AddHours(-30));
            int voltageHour = SystemConfig.Instance.IndexAbnormalHour.VoltageAbnormalHour;
            await SystemConfig.Instance.SetVoltageAbnormalHour(48);
            try
            {
                // Waits for a published row set that already holds the new rain value, since
                // earlier publications may come from before it was set.
                var rows = Centre.WaitRows<RainWaterEvent, RainWaterRtuData>(r => r.Any(o => o.OnlyId == rain.OnlyId && o.RainValue == "3.5"));
                var ours = rows.Where(o => new[] { rain.OnlyId, voltage.OnlyId, late.OnlyId }.Contains(o.OnlyId)).Select(o => (o.RtuId, o.Background));
                Assert.Equal(new[] { ("51", "Normal"), ("52", "Normal"), ("53", "Err") }, ours);
            }
            finally
            {
                await SystemConfig.Instance.SetVoltageAbnormalHour(voltageHour);
            }
            // Station 54, registered with type S and 2, must appear in both the soil and speed row
            // sets, with the speed row labelled 流速仪.
            Assert.NotNull(Centre.WaitRows<SoilEvent, SoilRtuData>(r => r.Any(o => o.OnlyId == soil.OnlyId)));
            Assert.NotNull(Centre.WaitRows<SpeedEvent, SpeedRtuData>(r => r.Any(o => o.OnlyId == soil.OnlyId && o.SpeedType == "流速仪")));
        }

        [Fact]
        public async Task StateRefreshThatFailsStillWaitsItsInterval()
        {
            var rtu = Centre.Register("55", "P");
            var console = Console.Out;
            var output = new StringWriter();
            // Synchronized because the state refresh writes to the console from another thread
            // while the test reads nothing until the end.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                // A null INFO_NO is expected to make each state refresh throw
                // NullReferenceException, which shows up in the captured console output.
                rtu.INFO_NO = null;
                await SystemConfig.Instance.UpRtuInfo(rtu.OnlyId, rtu);
                await Task.Delay(2000);
            }
            finally
            {
                Console.SetOut(console);
                // Removing the station from both state and config stops further failing refreshes
                // from reaching later tests.
                Centre.IndexRtuState.IndexStateDelRtu(rtu.OnlyId);
                await SystemConfig.Instance.DelRtuInfo(rtu.OnlyId);
            }
            // 每秒刷新一次，2秒里只有一两次出错
            Assert.InRange(output.ToString().Split("NullReferenceException").Length - 1, 1, 3);
        }

        [Fact]
        public void MessagesArePublishedNewestFifteenOfABurstAndAllLogged()
        {
            var events = new EventAggregator();
            var published = new List<string>();
            string tag = Guid.NewGuid().ToString("N");
            // The subscriber throws on message 20 to show that a failing subscriber does not stop
            // the message thread. The published list is locked because that thread fills it while
            // the test reads it.
            events.GetEvent<LogMessEvent>().Subscribe(message =>
            {
                if (message.EndsWith($"{tag}-20"))
                {
                    throw new InvalidOperationException("订阅方出错");
                }
                lock (published)
                {
                    published.Add(message);
                }
            });
            var messageWare = new MessageWare(events, Centre.Logger);
            void Add(int i) => messageWare.AddRecData(new RecData { RecTime = DateTime.Now, Port = Centre.Port, ClientIp = "127.0.0.1", RecType = "接收", Message = $"{tag}-{i}" });
            // Twenty messages are queued before RecStart, so the first publish sees the whole
            // burst; only the newest fifteen, 5 to 19, are expected.
            for (int i = 0; i < 20; i++)
            {
                Add(i);
            }

            messageWare.RecStart();
            Assert.NotNull(Centre.Wait(() => published.Count == 15 ? published : null));
            string log = Path.Combine(AppContext.BaseDirectory, $"REC{DateTime.Now:yyyyMMdd}.txt");
            // 订阅方出错时报文线程照常运行
            Add(20);
            // Message 20 is never published, yet it still has to reach the log file.
            Assert.NotNull(Centre.Wait(() => File.ReadAllText(log).Contains($"{tag}-20") ? log : null));
            Add(21);
            Assert.NotNull(Centre.Wait(() => published.Count == 16 ? published : null));

            // Taking the substring from the tag strips whatever precedes it in the published text.
            // The expected order is 5 to 19, then 21.
            Assert.Equal(Enumerable.Range(5, 15).Append(21).Select(i => $"{tag}-{i}"), published.Select(m => m.Substring(m.IndexOf(tag))));
            // All 22 messages, 0 to 21, reach the log, including the ones that were never
            // published.
            Assert.NotNull(Centre.Wait(() => File.ReadAllLines(log).Count(l => l.Contains(tag)) == 22 ? log : null));
        }
    }
}
