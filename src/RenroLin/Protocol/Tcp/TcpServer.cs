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
            var listeners = SystemConfig.Instance.GprsInfos.Where(w => w.IsEnable).Select(s => new TcpListener(IPAddress.Any, s.TcpServerPort)).ToList();
            listeners.ForEach(listener =>
            {
                listener.Start();
                logger.LogInfo(LogLevel.Information, $"开始监听端口:{((IPEndPoint)listener.LocalEndpoint).Port}");
            });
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
                try
                {
                    int length;
                    while ((length = await stream.ReadAsync(buffer)) > 0)
                    {
                        string text = Encoding.ASCII.GetString(buffer, 0, length).Trim();
                        messageWare.AddRecData(new RecData { RecTime = DateTime.Now, Port = port, ClientIp = clientIp, RecType = "接收", Message = text });
                        string answer = Answer(port, text, clientIp);
                        if (!string.IsNullOrEmpty(answer))
                        {
                            await stream.WriteAsync(Encoding.ASCII.GetBytes(answer));
                            messageWare.AddRecData(new RecData { RecTime = DateTime.Now, Port = port, ClientIp = clientIp, RecType = "发送", Message = answer });
                        }
                    }
                }
                catch (IOException ex)
                {
                    logger.LogInfo(LogLevel.Information, $"{clientIp} 连接断开:{ex.Message}");
                }
            }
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
                logger.LogInfo(LogLevel.Error, $"{text} 处理错误:{ex.Message}");
                return string.Empty;
            }
        }
    }
}
