/*
 * Builds one shared, running copy of the server modules for the tests, wired and started in the
 * same order as the application. Helpers register clean stations, build binary datagrams, send
 * text over TCP and poll until background results appear. The static constructor runs on first use
 * of any member, so all tests share the same DataWare, MessageWare, ProtocolGeneral loop,
 * IndexRtuState and TcpServer. Because they also share one configuration and database, the
 * assembly attribute turns off parallel test runs.
 */
using System.Net.Sockets;
using System.Text;
using Prism.Events;
using RenroLin.Currency;
using RenroLin.Entity.SqlSugar.RtuInfo;
using RenroLin.Entity.SqlSugar.WareData;
using RenroLin.Protocol.ProtocolAnalysis;
using RenroLin.Protocol.ProtocolAnalysis.YanYu;
using RenroLin.Protocol.RtuState;
using RenroLin.Protocol.Tcp;
using RenroLin.Protocol.Warehousing;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RenroLin.Tests
{
    /// <summary>
    /// 按 Program 的方式连接并启动各模块，所有测试共用；状态每秒刷新一次
    /// </summary>
    public static class Centre
    {
        public static readonly Logger Logger = new Logger();

        public static readonly EventAggregator EventAggregator = new EventAggregator();

        public static readonly IndexRtuState IndexRtuState;

        public static readonly DataWare DataWare;

        public static readonly YanYuProtocol YanYuProtocol = new YanYuProtocol(Logger);

        public static readonly int Port;

        static Centre()
        {
            // The interval is set to 1 before IndexRtuState is built, so the state refresh, and
            // the events WaitRows listens for, come every second.
            SystemConfig.Instance.SetRtuStateTime(1).Wait();
            IndexRtuState = new IndexRtuState(EventAggregator, Logger);
            DataWare = new DataWare(IndexRtuState, Logger);
            var messageWare = new MessageWare(EventAggregator, Logger);
            DataWare.DataWareStart();
            messageWare.RecStart();
            // The instance is not kept; its loop reads the static queue that YanYuProtocol
            // handling feeds.
            new ProtocolGeneral(DataWare, Logger).ProtocolStart();
            IndexRtuState.RtuStateStart();
            new TcpServer(YanYuProtocol, IndexRtuState, messageWare, Logger).TcpStart();
            // Tests send to the first enabled port, which TcpStart is listening on.
            Port = SystemConfig.Instance.GprsInfos.First(w => w.IsEnable).TcpServerPort;
        }

        /// <summary>
        /// 登记测站，先清掉以前运行留下的同站配置、状态和数据
        /// </summary>
        public static Rtu_Info Register(string stid, string info_no, int qtype = 0)
        {
            // OnlyId is derived from the station id and the port, so registering the same stid
            // again gives the same key, which is cleared first. DWYL 0.5 and BASEHEIGHT 10 are the
            // values the decode expectations rely on.
            var rtu = new Rtu_Info { OnlyId = SystemUtil.GetOnly(stid, Port), RTUNM = "测站" + stid, PORT = Port, STID = stid, STCD = "ST" + stid, STCDV = "V" + stid, INFO_NO = info_no, DWYL = 0.5, BASEHEIGHT = 10, RTUTYPE = "", R_ADD = 5, W_ADD = 1, AUTOTIME = 60, QTYPE = qtype };
            SystemConfig.Instance.DelRtuInfo(rtu.OnlyId).Wait();
            IndexRtuState.IndexStateDelRtu(rtu.OnlyId);
            SystemConfig.Instance.AddRtuInfo(rtu).Wait();
            IndexRtuState.IndexStateAddRtu(rtu);
            var db = SqlSugarConfig.DataSqlSugar;
            // Voltage rows are matched on STCDV; every other data table is matched on STCD.
            db.Deleteable<YF_DATA_AUT>().Where(w => w.STCD == rtu.STCD).ExecuteCommand();
            db.Deleteable<YF_RAM_AUT>().Where(w => w.STCD == rtu.STCD).ExecuteCommand();
            db.Deleteable<YF_DATA_WAT>().Where(w => w.STCD == rtu.STCD).ExecuteCommand();
            db.Deleteable<YF_RAM_WAT>().Where(w => w.STCD == rtu.STCD).ExecuteCommand();
            db.Deleteable<YF_DATA_VLT>().Where(w => w.STCD == rtu.STCDV).ExecuteCommand();
            db.Deleteable<YF_DATA_LS>().Where(w => w.STCD == rtu.STCD).ExecuteCommand();
            db.Deleteable<YF_DATA_SS>().Where(w => w.STCD == rtu.STCD).ExecuteCommand();
            return rtu;
        }

        /// <summary>
        /// 一小时前的整分时间
        /// </summary>
        public static DateTime HourAgo()
        {
            var time = DateTime.Now.AddHours(-1);
            // Seconds are dropped because the packets carry only minutes, so tests can match the
            // stored YMDHM exactly.
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0);
        }

        /// <summary>
        /// 测报包：站址、类型、月日时分、12位数值
        /// </summary>
        public static byte[] Packet(int addr, int type, DateTime time, int value)
        {
            // The fields pack month into 4 bits, day into 5 bits split over two bytes, hour into 5
            // bits, minute into 6 bits and the value into 12 bits. Example: 15 March 09:37 with
            // value 150 gives the bytes 0x37, 0xA6 (0x80 + 9 << 2 + 2), 0x50 and 0x96.
            return new byte[] { (byte)addr, (byte)type, (byte)((time.Month << 4) | (time.Day >> 1)), (byte)(((time.Day & 1) << 7) | (time.Hour << 2) | (time.Minute >> 4)), (byte)(((time.Minute & 0x0F) << 4) | (value >> 8)), (byte)value };
        }

        /// <summary>
        /// 固态包：站址、类型、年月日时分、12位数值
        /// </summary>
        public static byte[] RamPacket(int addr, int type, DateTime time, int value)
        {
            // Year modulo 16 shares a byte with the month. The next two bytes hold day (5 bits),
            // hour (5 bits) and minute (6 bits), and the value takes two whole bytes.
            return new byte[] { (byte)addr, (byte)type, (byte)((time.Year % 16 << 4) | time.Month), (byte)((time.Day << 3) | (time.Hour >> 2)), (byte)(((time.Hour & 0x03) << 6) | time.Minute), (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// 帧：F2F2、流水号、字数、高位地址0、命令码、各包
        /// </summary>
        public static string Frame(int serial, int recode, params byte[][] packets)
        {
            var body = packets.SelectMany(p => p).ToArray();
            // The word count is (body length + 2) / 2 with integer division. For example, three
            // 6-byte packets give 18 bytes and a count of 10, which TakeFrame reads back as 12 +
            // 10 × 4 = 52 hex characters. ToHexString writes two uppercase characters per byte.
            var head = new byte[] { 0xF2, 0xF2, (byte)(serial >> 8), (byte)serial, 0, (byte)((body.Length + 2) / 2), 0, (byte)recode };
            return Convert.ToHexString(head.Concat(body).ToArray());
        }

        /// <summary>
        /// 像测站一样连上Tcp服务端发一条报文，返回应答（2秒内无应答为空）
        /// </summary>
        public static string Send(string text)
        {
            // Each call opens a new connection, so the server handles every message in its own
            // session.
            using var client = new TcpClient("127.0.0.1", Port);
            NetworkStream stream = client.GetStream();
            stream.Write(Encoding.ASCII.GetBytes(text));
            // When the timeout expires, Read throws IOException and the method returns an empty
            // string.
            stream.ReadTimeout = 2000;
            var buffer = new byte[1024];
            try
            {
                return Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer));
            }
            catch (IOException)
            {
                return "";
            }
        }

        /// <summary>
        /// 等到状态刷新发布出满足条件的行，最多10秒
        /// </summary>
        public static List<T> WaitRows<TEvent, T>(Func<List<T>, bool> match) where TEvent : PubSubEvent<List<T>>, new()
        {
            List<T> found = null;
            // The handler runs on the publishing thread and keeps the latest matching list. The
            // caller's thread polls for it through Wait.
            EventAggregator.GetEvent<TEvent>().Subscribe(rows =>
            {
                if (match(rows))
                {
                    found = rows;
                }
            });
            return Wait(() => found);
        }

        /// <summary>
        /// 等到取得的值不为空，最多10秒
        /// </summary>
        public static T Wait<T>(Func<T> get) where T : class
        {
            // 100 tries with 100 ms sleeps give the 10-second limit. A null return means the value
            // never appeared.
            for (int i = 0; i < 100; i++)
            {
                T value = get();
                if (value != null)
                {
                    return value;
                }
                Thread.Sleep(100);
            }
            return null;
        }
    }
}
