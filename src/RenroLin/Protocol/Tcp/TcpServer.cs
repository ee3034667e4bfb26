/*
 * Accepts TCP connections from stations on every enabled configured port and writes back whatever
 * answer YanYuProtocol.HandData returns. TcpStart opens the listeners and runs one accept loop per
 * port. Each connection gets its own ReceiveAsync loop. That loop keeps a pending text buffer,
 * cuts complete datagrams out of it with TakeFrame and records every received and sent message
 * through MessageWare. When handling yields a station id, the station's sign-in address and time
 * go to IndexRtuState.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using RenroLin.Currency;
using RenroLin.Entity.SqlSugar.Rec;
using RenroLin.Protocol.ProtocolAnalysis.YanYu;
using RenroLin.Protocol.RtuState;
using RenroLin.Protocol.Warehousing;

namespace RenroLin.Protocol.Tcp
{
    /// <summary>
    /// Tcp服务端：在每个启用的端口接收测站报文并应答
    /// </summary>
    public class TcpServer
    {
        private readonly YanYuProtocol yanYuProtocol;

        private readonly IndexRtuState indexRtuState;

        private readonly MessageWare messageWare;

        private readonly Logger logger;

        public TcpServer(YanYuProtocol yanYuProtocol, IndexRtuState indexRtuState, MessageWare messageWare, Logger logger)
        {
            this.yanYuProtocol = yanYuProtocol;
            this.indexRtuState = indexRtuState;
            this.messageWare = messageWare;
            this.logger = logger;
        }

        /// <summary>
        /// 监听线程
        /// </summary>
        public Task TcpStart()
        {
            // The enabled ports are read once here, so a port enabled later gets no listener from
            // this call.
            var listeners = SystemConfig.Instance.GprsInfos.Where(w => w.IsEnable).Select(s => new TcpListener(IPAddress.Any, s.TcpServerPort)).ToList();
            listeners.ForEach(listener =>
            {
                // The listeners start before the task is created, so a port that cannot be bound
                // throws to the caller of TcpStart.
                listener.Start();
                logger.LogInfo(LogLevel.Information, $"开始监听端口:{((IPEndPoint)listener.LocalEndpoint).Port}");
            });
            // WaitAll keeps the long-running task blocked while any accept loop is running.
            return Task.Factory.StartNew(() => Task.WaitAll(listeners.Select(AcceptAsync).ToArray()), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 接受测站连接
        /// </summary>
        /// <param name="listener"></param>
        private async Task AcceptAsync(TcpListener listener)
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                // The receive task is not awaited, so the loop goes straight back to accepting the
                // next station.
                _ = ReceiveAsync(client, port);
            }
        }

        /// <summary>
        /// 接收一个测站的报文并应答
        /// </summary>
        /// <param name="client"></param>
        /// <param name="port"></param>
        private async Task ReceiveAsync(TcpClient client, int port)
        {
            using (client)
            {
                string clientIp = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[4096];
                string pending = "";
                try
                {
                    int length;
                    while ((length = await stream.ReadAsync(buffer)) > 0)
                    {
                        // Each read chunk is trimmed at both ends before it is appended. An
                        // incomplete datagram stays in pending until the next read completes it.
                        pending += Encoding.ASCII.GetString(buffer, 0, length).Trim();
                        for (string text = TakeFrame(ref pending); text != null; text = TakeFrame(ref pending))
                        {
                            messageWare.AddRecData(new RecData { RecTime = DateTime.Now, Port = port, ClientIp = clientIp, RecType = "接收", Message = text });
                            string answer = Answer(port, text, clientIp);
                            if (!string.IsNullOrEmpty(answer))
                            {
                                await stream.WriteAsync(Encoding.ASCII.GetBytes(answer));
                                messageWare.AddRecData(new RecData { RecTime = DateTime.Now, Port = port, ClientIp = clientIp, RecType = "发送", Message = answer });
                            }
                        }
                    }
                }
                catch (IOException ex)
                {
                    // A read that returns 0 on an orderly close ends the while loop without
                    // reaching this catch.
                    logger.LogInfo(LogLevel.Information, $"{clientIp} 连接断开:{ex.Message}");
                }
            }
        }

        /// <summary>
        /// 从接收缓存取出一条报文：F2F2 帧按头部字数截取（后跟 # 站码时截到 *），不满一帧留待后续接收；其他报文整段取出
        /// </summary>
        /// <param name="pending">接收缓存</param>
        /// <returns>报文，无完整报文为空</returns>
        private static string TakeFrame(ref string pending)
        {
            // Example: a frame with one 6-byte packet has word count 4 in hex characters 8 to 11.
            // Then end = 12 + 4 × 4 = 28, which is the 16 header characters plus 12 body
            // characters.
            int end = pending.Length;
            if (pending.StartsWith("F2F2"))
            {
                if (end < 12)
                {
                    return null;
                }
                if (int.TryParse(pending.AsSpan(8, 4), NumberStyles.HexNumber, null, out int words))
                {
                    end = 12 + words * 4;
                    if (end < pending.Length && pending[end] == '#')
                    {
                        // If no '*' has arrived yet, IndexOf returns -1, end becomes 0 and the
                        // datagram waits for more data.
                        end = pending.IndexOf('*', end) + 1;
                    }
                }
            }
            // Text that does not start with F2F2, or an F2F2 header whose word count cannot be
            // parsed, keeps end at the full length, so the whole buffer is taken. An empty buffer
            // gives 0, and a short frame gives an end past the length. Both leave pending
            // unchanged.
            if (end == 0 || end > pending.Length)
            {
                return null;
            }
            string text = pending.Substring(0, end);
            // TrimStart drops whitespace between back-to-back datagrams, so the next one begins at
            // its header.
            pending = pending.Substring(end).TrimStart();
            return text;
        }

        /// <summary>
        /// 协议处理，并记录测站登录
        /// </summary>
        /// <param name="port"></param>
        /// <param name="text"></param>
        /// <param name="clientIp"></param>
        /// <returns>应答，空为不应答</returns>
        private string Answer(int port, string text, string clientIp)
        {
            try
            {
                string answer = yanYuProtocol.HandData(port, text, out string OnlyId);
                if (!string.IsNullOrEmpty(OnlyId))
                {
                    indexRtuState.SetSignInfo(OnlyId, clientIp, DateTime.Now);
                }
                return answer;
            }
            catch (Exception ex)
            {
                // On any exception the station gets no reply, but the connection stays open for
                // its next datagram.
                logger.LogInfo(LogLevel.Error, $"{text} 处理错误:{ex.Message}");
                return string.Empty;
            }
        }
    }
}
